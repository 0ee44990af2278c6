using Tordaria.Contracts;
using Tordaria.Host;
using Tordaria.Host.Components;
using Tordaria.Options;
using Tordaria.Services;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

// The data folder comes from the "Tordaria" section; the port from the stored application settings.
var tordaria = builder.Configuration.GetSection("Tordaria").Get<TordariaOptions>() ?? new();
// This is read straight from the settings file before the container is built; with no file, the
// defaults give port 5055.
var application = new SettingsService(tordaria).Read<ApplicationOptions>("tordaria.application") ?? new();
var url = $"http://127.0.0.1:{application.ServerPort}/";
builder.WebHost.UseUrls(url);

ComponentOptions.IsServer = true;
builder.Services.AddTordaria(tordaria);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
   .AddInteractiveServerRenderMode()
   .AddAdditionalAssemblies(Routes.Assemblies);

if (application.LaunchWindowOnStartup)
{
    app.Lifetime.ApplicationStarted.Register(() =>
    {
        try
        {
            // A failing browser launch is only logged, so the server keeps running.
            app.Services.GetRequiredService<IWindowLauncher>().Show(url, TordariaServices.WindowWidth, TordariaServices.WindowHeight, "Tordaria");
        }
        catch (Exception ex)
        {
            app.Logger.LogError(ex, "The window could not be opened");
        }
    });
}

app.Run();

public partial class Program;
