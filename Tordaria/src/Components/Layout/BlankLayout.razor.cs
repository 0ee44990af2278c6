/*
 * Renders pages with no app bar or navigation, only the theme and a main content area. On
 * initialization it reads the dark-mode flag from the "tordaria.application" settings. Rendering
 * first emits the theme provider with that flag, then a layout whose main content holds the routed
 * page.
 */
using Tordaria.Contracts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Tordaria.Options;

namespace Tordaria.Components.Layout
{
    public class BlankLayout : LayoutComponentBase
    {
        [Inject]
        private ISettingsService _settings { get; set; } = null!;

        protected override void OnInitialized()
        {
            // A missing "tordaria.application" entry reads as null, so defaults are used and the
            // layout still renders.
            var appSettings = _settings.Read<ApplicationOptions>("tordaria.application") ?? new ApplicationOptions();
            // Overwrites the field's initial true before the first render, so the stored setting
            // decides the theme.
            _isDarkMode = appSettings.DarkMode;
            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudThemeProvider>(6);
            builder.AddComponentParameter(7, "IsDarkMode", _isDarkMode);
            builder.CloseComponent();

            builder.OpenComponent<MudBlazor.MudLayout>(0);
            // Zeroes the app bar height variable, so the main content is not pushed down for an
            // app bar that this layout never renders.
            builder.AddComponentParameter(1, "Style", "--mud-appbar-height:0");

            builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<MudBlazor.MudMainContent>(3);
                layout.AddAttribute(4, "ChildContent", (RenderFragment)(main =>
                {
                    // Body is the routed page's content.
                    main.AddContent(5, Body);
                }));
                layout.CloseComponent();
            }));

            builder.CloseComponent();
        }

        [Inject]
        private TordariaOptions _options { get; set; } = null!;
        private bool _isDarkMode = true;
    }
}
