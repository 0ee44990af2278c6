using Bunit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Tordaria.Contracts;
using Tordaria.Host;
using Tordaria.Options;
using Xunit;

namespace Tordaria.Tests;

/// <summary>
/// A bUnit context with the services registered as the start registers them, on a data folder
/// of its own.
/// </summary>
public abstract class TordariaContext : BunitContext, IAsyncLifetime
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "tordaria-tests", Guid.NewGuid().ToString());

    protected TordariaContext(Dictionary<string, string?>? configuration = null)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(configuration ?? new()).Build());
        Services.AddTordaria(new TordariaOptions { DataFolder = DataFolder });
    }

    // MudBlazor's services dispose only asynchronously.
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected ISettingsService Settings => Services.GetRequiredService<ISettingsService>();

    protected ApplicationOptions Application => Settings.Read<ApplicationOptions>("tordaria.application") ?? new();
}
