/*
 * Validates a PIN dialog form, then checks the entered old PIN through the PIN service before
 * closing the dialog with the model as its result.
 */
using Tordaria.Contracts;
using Tordaria.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tordaria.Components.Shared;

public partial class EnterPin
{
    [Parameter]
    public PinViewModel Model { get; set; }

    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; }

    private MudForm _form;

    private async Task Submit()
    {
        await _form.ValidateAsync();
        if (_form.IsValid)
        {
            // A wrong PIN returns early with an error toast, so the dialog stays open for another
            // try.
            if (!_pin.VerifyPin(Model.ConfirmOldPin))
            {
                _toasts.Add("Invalid PIN", Severity.Error);
                return;
            }
            MudDialog.Close(DialogResult.Ok(Model));
        }
    }

    [Inject] 
    private IPinService _pin { get; set; }

    [Inject] 
    private ISnackbar _toasts { get; set; }
}
