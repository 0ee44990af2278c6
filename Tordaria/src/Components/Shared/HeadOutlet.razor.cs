/*
 * Builds CSS overrides for the page background from the stored customization settings and rebuilds
 * them whenever the shared tracker raises its change event. The component subscribes on
 * initialization and unsubscribes on dispose, and each change rereads the settings and requests a
 * rerender. A colour and opacity replace the palette variables of the main content area, and a
 * non-empty image becomes a cover background on the body.
 */
using Tordaria.Contracts;
using Tordaria.Extensions;
using Tordaria.Options;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tordaria.Components.Shared;

public partial class HeadOutlet : IDisposable
{
    [Inject]
    private HeadOutletStateChangeTracker _tracker { get; set; }

    [Inject]
    private ISettingsService _settings { get; set; }

    private Background _bg { get; set; }

    protected override void OnInitialized()
    {
        _tracker.OnChanged += TrackerChanged;
        // Falls back to a default Customization when nothing is stored under the key.
        var custom = _settings.Read<Customization>(key: "customization") ?? new();
        _bg = custom.Background;
    }

    private void TrackerChanged(object? sender, EventArgs e)
    {
        var custom = _settings.Read<Customization>(key: "customization") ?? new();
        _bg = custom.Background;
        // InvokeAsync dispatches the rerender to the component's synchronization context, since
        // the event may be raised outside a render.
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        _tracker.OnChanged -= TrackerChanged;
    }

    private string TabsStyle()
    {
        if (string.IsNullOrEmpty(_bg.BackgroundColor))
        {
            return """
            .mud-main-content {
                background-color:rgba(var(--mud-palette-background-rgb), var(--mud-palette-background-opacity)) !important;
            }
            """;
        }

        // If converting the hex colour or the opacity throws, the catch returns the same rule as
        // the empty-colour case, so the theme's palette values stay in effect.
        try
        {
            return """
            .mud-main-content {
                --mud-palette-background-rgb: {rgb};
                --mud-palette-background-opacity: {opa};
                background-color:rgba(var(--mud-palette-background-rgb), var(--mud-palette-background-opacity)) !important;
            }
            """.Replace("{rgb}", _bg.BackgroundColor.ToCssRgbFromHex()).Replace("{opa}", _bg.BackgroundOpacity.ToCssFloat());
        }
        catch
        {
            return """
            .mud-main-content {
                background-color:rgba(var(--mud-palette-background-rgb), var(--mud-palette-background-opacity)) !important;
            }
            """;
        }
    }

    private string LayoutStyle()
    {
        if (string.IsNullOrEmpty(_bg.BackgroundImage))
        {
            return string.Empty;
        }

        return """
            body {
                background-image: url('{img}');
                background-size: cover;
                background-repeat: no-repeat;
                background-position:center;
            }
            """.Replace("{img}", _bg.BackgroundImage);
    }
}
