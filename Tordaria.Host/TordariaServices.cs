/*
 * Registers the application's services in one place. Options, settings, the window launcher and
 * the customization tracker are singletons. The PIN, setup and connection services and three
 * shortcut entries are scoped, and each shortcut's click action navigates or opens the New Window
 * dialog with services from its own scope. WindowWidth and WindowHeight give the window size for
 * both the startup window and that dialog.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Services;
using Tordaria.Components.Layout;
using Tordaria.Contracts;
using Tordaria.Options;
using Tordaria.Runtime.Ollama.Components;
using Tordaria.Runtime.OpenAI.Components;
using Tordaria.Services;

namespace Tordaria.Host;

public static class TordariaServices
{
    public const int WindowWidth = 1280;
    public const int WindowHeight = 800;

    /// <summary>
    /// Registers every service of Tordaria and its runtime parts; the tests join them the same way.
    /// </summary>
    public static IServiceCollection AddTordaria(this IServiceCollection services, TordariaOptions options)
    {
        services.AddMudServices();
        services.AddHttpClient();
        // The same options instance that Program read is shared, so SettingsService resolved here
        // uses the same data folder.
        services.AddSingleton(options);
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSingleton<HeadOutletStateChangeTracker>();
        services.AddSingleton(new ComponentOptions()
            .AddSettingsComponent("Application", 0, typeof(Tordaria.Components.Shared.Settings)));
        services.AddSingleton<IWindowLauncher, WindowLauncher>();
        services.AddScoped<IPinService, PinService>();
        services.AddScoped<ISetupService, SetupService>();
        // Both providers are registered under IConnectionProvider, so anyone asking for
        // IEnumerable<IConnectionProvider> gets the Ollama and OpenAI connections together.
        services.AddScoped<IConnectionProvider, OllamaConnections>();
        services.AddScoped<IConnectionProvider, OpenAIConnections>();

        // Each factory receives the scope's provider, so the click navigates with that scope's
        // NavigationManager.
        services.AddScoped<IShortcut>(sp => new Shortcut("Application", "Settings", "Change the application settings",
            Icons.Material.Filled.Settings, () => Navigate(sp, "/settings")));
        services.AddScoped<IShortcut>(sp => new Shortcut("Application", "Getting Started", "Connect to an AI model",
            Icons.Material.Filled.RocketLaunch, () => Navigate(sp, "/app-setup")));
        services.AddScoped<IShortcut>(sp => new Shortcut("Window", "New Window", "Open Tordaria in a window of its own",
            Icons.Material.Filled.OpenInNew, () => sp.GetRequiredService<IDialogService>().ShowAsync<_NewWindowOptions>("New Window",
                new DialogParameters<_NewWindowOptions>
                {
                    { x => x.Options, new ConverseBlankOptions { Url = sp.GetRequiredService<NavigationManager>().BaseUri, Width = WindowWidth, Height = WindowHeight } }
                })));
        return services;
    }

    private static Task Navigate(IServiceProvider services, string uri)
    {
        services.GetRequiredService<NavigationManager>().NavigateTo(uri);
        return Task.CompletedTask;
    }
}
