/*
 * Builds each test's service container the way the application starts, and removes the data folder
 * once the test is done.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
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
    /// <summary>
    /// A new GUID per instance keeps test classes from sharing stored settings.
    /// </summary>
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "tordaria-tests", Guid.NewGuid().ToString());

    protected TordariaContext(Dictionary<string, string?>? configuration = null)
    {
        // Loose mode lets unplanned JavaScript calls return defaults instead of failing the
        // render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(configuration ?? new()).Build());
        // IsServer is set on the type rather than an instance, so the value is shared by every
        // context.
        ComponentOptions.IsServer = true;
        Services.AddTordaria(new TordariaOptions { DataFolder = DataFolder });
    }

    // MudBlazor's services dispose only asynchronously.
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    async Task IAsyncLifetime.DisposeAsync()
    {
        // The bUnit context is disposed before its data folder is deleted recursively.
        await DisposeAsync();
        if (Directory.Exists(DataFolder))
            Directory.Delete(DataFolder, true);
    }

    protected ISettingsService Settings => Services.GetRequiredService<ISettingsService>();

    protected static string PinHash(string pin)
        => Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(pin)));

    protected static void Submit(IRenderedComponent<IComponent> cut, string button)
        => cut.FindAll("button").First(x => x.TextContent.Contains(button)).Click();

    /// <summary>
    /// Falls back to default options when nothing has been saved yet.
    /// </summary>
    protected ApplicationOptions Application => Settings.Read<ApplicationOptions>("tordaria.application") ?? new();
}
