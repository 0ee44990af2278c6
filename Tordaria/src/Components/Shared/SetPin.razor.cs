using Tordaria.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tordaria.Components.Shared;

/// <summary>
/// Asks for a new PIN twice; the dialog closes with the model only when both entries match.
/// </summary>
public partial class SetPin
{
    [Parameter]
    public PinViewModel Model { get; set; } = null!;

    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    private MudForm _form = null!;

    private string? Match(string value) => value == Model.NewPin ? null : "The PINs do not match";

    private async Task Submit()
    {
        await _form.ValidateAsync();
        if (_form.IsValid)
            MudDialog.Close(DialogResult.Ok(Model));
    }

    private void Cancel() => MudDialog.Close(DialogResult.Cancel());
}
