/*
 * Loads application options from settings storage and writes them back on each change. Turning the
 * PIN off requires a successful authorization, which also clears the stored hash, while turning it
 * on saves directly. Configuring the PIN is handed to the PIN service, after which the options are
 * reread so the page shows what was saved.
 */
using Tordaria.Contracts;
using Tordaria.Options;
using Microsoft.AspNetCore.Components;

namespace Tordaria.Components.Shared;

public partial class Settings
{
    [Inject]
    private ComponentOptions _ui { get; set; }

    [Inject]
    private IPinService _pin { get; set; }

    [Inject]
    private ISetupService _setup { get; set; }

    [Inject]
    private ISettingsService _settings { get; set; }

    private ApplicationOptions _options = new();

    // A refused untick leaves the checkbox ticked: a new key gives a new box that shows the value.
    private int _pinBox;

    protected override void OnInitialized()
    {
        _options = _settings.Read<ApplicationOptions>(key: "tordaria.application") ?? new();
    }

    private void Save()
    {
        _settings.Save(key: "tordaria.application", model: _options);
    }

    private async Task SaveDefault(string? connectionId)
    {
        _options.DefaultConnectionId = connectionId;
        // The connection id goes into the local options and to the setup service, but this method
        // does not save the options itself.
        await _setup.SetDefaultConnectionId(connectionId);
    }

    private async Task UsePinChanged(bool usePin)
    {
        if(_options.UsePin && !usePin)
        {
            var verified = await _pin.AuthorizeAsync();
            if (verified)
            {
                _options.UsePin = usePin;
                _options.PinHash = null;
                _settings.Save(key: "tordaria.application", model: _options);
            }
            _pinBox++;
            return;
        }

        _options.UsePin = usePin;
        _settings.Save(key: "tordaria.application", model: _options);
    }

    private async Task Configure()
    {
        await _pin.ConfigureAsync();
        _options = _settings.Read<ApplicationOptions>(key: "tordaria.application") ?? new();
    }
}
