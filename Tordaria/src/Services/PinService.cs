using System.Security.Cryptography;
using System.Text;
using MudBlazor;
using Tordaria.Components.Shared;
using Tordaria.Contracts;
using Tordaria.Models;
using Tordaria.Options;

namespace Tordaria.Services;

/// <summary>
/// Checks the application PIN against the stored hash; one instance per browser session, so each
/// session is authorized on its own.
/// </summary>
public class PinService : IPinService
{
    private readonly ISettingsService _settings;
    private readonly IDialogService _dialogs;
    private bool _authorized;

    public PinService(ISettingsService settings, IDialogService dialogs)
    {
        _settings = settings;
        _dialogs = dialogs;
    }

    public event EventHandler<bool>? AuthorizationChanged;

    private ApplicationOptions Read() => _settings.Read<ApplicationOptions>("tordaria.application") ?? new();

    private static string Hash(string pin) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(pin)));

    public bool IsAuthorized() => _authorized || !HasPin();

    public bool HasPin()
    {
        var options = Read();
        return options.UsePin && !string.IsNullOrEmpty(options.PinHash);
    }

    public bool VerifyPin(string pin) => !string.IsNullOrEmpty(pin) && Read().PinHash == Hash(pin);

    /// <summary>
    /// Asks for the PIN when one is set; true when it was given.
    /// </summary>
    public async Task<bool> AuthorizeAsync()
    {
        if (!HasPin())
            return true;
        var dialog = await _dialogs.ShowAsync<EnterPin>("PIN", new DialogParameters<EnterPin> { { x => x.Model, new PinViewModel() } });
        var result = await dialog.Result;
        if (result is null || result.Canceled)
            return false;
        _authorized = true;
        AuthorizationChanged?.Invoke(this, true);
        return true;
    }

    /// <summary>
    /// Sets a new PIN; a PIN already set must be given first.
    /// </summary>
    public async Task ConfigureAsync()
    {
        if (!await AuthorizeAsync())
            return;
        var dialog = await _dialogs.ShowAsync<SetPin>("Configure PIN", new DialogParameters<SetPin> { { x => x.Model, new PinViewModel() } });
        var result = await dialog.Result;
        if (result is null || result.Canceled || result.Data is not PinViewModel model)
            return;
        var options = Read();
        options.PinHash = Hash(model.NewPin);
        _settings.Save("tordaria.application", options);
        _authorized = true;
    }
}
