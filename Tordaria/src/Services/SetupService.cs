/*
 * Stores the default connection id inside the application settings file and raises
 * OnDefaultConnectionSet after each save.
 */
using Tordaria.Contracts;
using Tordaria.Options;

namespace Tordaria.Services;

/// <summary>
/// Keeps the default connection id in the application settings.
/// </summary>
public class SetupService : ISetupService
{
    private readonly ISettingsService _settings;

    public SetupService(ISettingsService settings)
    {
        _settings = settings;
    }

    public event EventHandler<EventArgs>? OnDefaultConnectionSet;

    public Task SetDefaultConnectionId(string connectionId)
    {
        // Reading, changing and then saving keeps the other application settings, such as the port
        // and the PIN hash, intact.
        var options = _settings.Read<ApplicationOptions>("tordaria.application") ?? new();
        options.DefaultConnectionId = connectionId;
        _settings.Save("tordaria.application", options);
        InvokeDefaultConnectionSet();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Gives null when no settings or no default were saved.
    /// </summary>
    public Task<string> GetDefaultConnection()
        => Task.FromResult(_settings.Read<ApplicationOptions>("tordaria.application")?.DefaultConnectionId!);

    public void InvokeDefaultConnectionSet() => OnDefaultConnectionSet?.Invoke(this, EventArgs.Empty);
}
