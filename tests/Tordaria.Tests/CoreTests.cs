using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Tordaria.Components.Layout;
using Tordaria.Components.Pages;
using Tordaria.Extensions;
using Tordaria.Options;
using Xunit;

namespace Tordaria.Tests;

public class CoreTests : TordariaContext
{
    [Fact]
    public void SettingsPageOrdersSectionsBySmallestOrderAndAddsMiscellaneousLast()
    {
        Services.GetRequiredService<ComponentOptions>()
            .AddSettingsComponent("Zeta", -5, typeof(Setup))
            .AddSettingsComponent("Application", 9, typeof(Setup));
        var tabs = Render<Settings>().FindAll(".mud-tab").Select(x => x.TextContent.Trim()).ToList();
        Assert.Equal(new[] { "Zeta", "Application" }, tabs);

        Services.GetRequiredService<ComponentOptions>().AddSettingsComponent(null, 1, typeof(Setup));
        tabs = Render<Settings>().FindAll(".mud-tab").Select(x => x.TextContent.Trim()).ToList();
        Assert.Equal(new[] { "Zeta", "Application", "Miscellaneous" }, tabs);
    }

    [Fact]
    public void SettingsReadOfMissingKeyIsNull()
    {
        Assert.Null(Settings.Read<ApplicationOptions>("missing"));
    }

    [Fact]
    public void HexColourConvertsToCssRgbAndBadInputThrows()
    {
        Assert.Equal("30, 136, 229", "#1e88e5".ToCssRgbFromHex());
        Assert.ThrowsAny<FormatException>(() => "blue".ToCssRgbFromHex());
        Assert.Equal("0.5", 0.5.ToCssFloat());
    }

    [Fact]
    public void BlankLayoutIsDarkUnlessStoredFalse()
    {
        Assert.True(Render<BlankLayout>().FindComponent<MudThemeProvider>().Instance.IsDarkMode);
        Settings.Save("tordaria.application", new ApplicationOptions { DarkMode = false });
        var layout = Render<BlankLayout>();
        Assert.False(layout.FindComponent<MudThemeProvider>().Instance.IsDarkMode);
        Assert.Empty(layout.FindAll(".mud-appbar"));
    }
}
