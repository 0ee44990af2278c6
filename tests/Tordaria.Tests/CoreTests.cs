/*
 * Exercises the settings tabs, saving of application settings, the getting-started cards, the
 * stored background styling, colour conversion and the blank layout's theme against a full
 * Tordaria service set. Each test renders components through the inherited bUnit context and reads
 * or writes options through its settings service, so a value saved in one step is seen by later
 * renders in the same test.
 */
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
        // Both sections reuse the Setup page as content; only their titles and order values matter
        // to the assertion.
        Services.GetRequiredService<ComponentOptions>()
            .AddSettingsComponent("Zeta", -5, typeof(Setup))
            .AddSettingsComponent("Application", 9, typeof(Setup));
        var tabs = Render<Settings>().FindAll(".mud-tab").Select(x => x.TextContent.Trim()).ToList();
        Assert.Equal(new[] { "Zeta", "Application" }, tabs);

        // A null title is expected to land in a Miscellaneous tab after every named section, even
        // though its order of 1 lies between -5 and 9.
        Services.GetRequiredService<ComponentOptions>().AddSettingsComponent(null, 1, typeof(Setup));
        tabs = Render<Settings>().FindAll(".mud-tab").Select(x => x.TextContent.Trim()).ToList();
        Assert.Equal(new[] { "Zeta", "Application", "Miscellaneous" }, tabs);
    }

    [Fact]
    public void ApplicationSettingsSavesEachChange()
    {
        var cut = Render<Tordaria.Components.Shared.Settings>();
        // Each input is changed on its own and storage is read back afterwards, so every single
        // change must be saved without any final submit.
        cut.FindComponent<MudNumericField<int>>().Find("input").Change("5099");
        cut.FindAll("input[type=checkbox]").First().Change(true);
        cut.FindAll("input[type=checkbox]").Last().Change(true);
        Assert.Equal((5099, true, true), (Application.ServerPort, Application.LaunchWindowOnStartup, Application.UsePin));
        // A fresh render must show the stored port, so the field has to read from storage rather
        // than from the earlier component's state.
        Assert.Contains("5099", Render<Tordaria.Components.Shared.Settings>().FindComponent<MudNumericField<int>>().Find("input").GetAttribute("value"));
    }

    [Fact]
    public void GettingStartedShowsBothCardsWithLogosAndLinks()
    {
        var cut = Render<Setup>();
        Assert.Equal(new[] { "_content/Tordaria/images/ollama-logo.png", "_content/Tordaria/images/openai-logo.png" },
            cut.FindAll("img").Select(x => x.GetAttribute("src")));
        Assert.Equal(new[] { "app-setup/ollama", "app-setup/openai" }, cut.FindAll("a").Select(x => x.GetAttribute("href")));
    }

    [Fact]
    public void BackgroundComesFromTheStoredCustomizationAndIsReadAgainOnChange()
    {
        Settings.Save("customization", new Customization { Background = new() { BackgroundColor = "#1e88e5", BackgroundOpacity = 0.5, BackgroundImage = "bg.png" } });
        var cut = Render<Tordaria.Components.Shared.HeadOutlet>();
        // #1e88e5 splits into the hex pairs 1e, 88 and e5, giving 30, 136 and 229.
        Assert.Contains("--mud-palette-background-rgb: 30, 136, 229;", cut.Markup);
        Assert.Contains("--mud-palette-background-opacity: 0.5;", cut.Markup);
        Assert.Contains("url('bg.png')", cut.Markup);

        // teal is not a hex colour, so no rgb variable is expected, and leaving the image unset
        // removes the background-image rule.
        Settings.Save("customization", new Customization { Background = new() { BackgroundColor = "teal" } });
        // The tracker notification is what makes the rendered head read storage again; saving
        // alone is not asserted to update it.
        Services.GetRequiredService<HeadOutletStateChangeTracker>().Changed();
        cut.WaitForAssertion(() => Assert.DoesNotContain("--mud-palette-background-rgb:", cut.Markup));
        Assert.DoesNotContain("background-image", cut.Markup);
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
        // With nothing stored, the layout is expected to default to dark mode.
        Assert.True(Render<BlankLayout>().FindComponent<MudThemeProvider>().Instance.IsDarkMode);
        Settings.Save("tordaria.application", new ApplicationOptions { DarkMode = false });
        var layout = Render<BlankLayout>();
        Assert.False(layout.FindComponent<MudThemeProvider>().Instance.IsDarkMode);
        Assert.Empty(layout.FindAll(".mud-appbar"));
    }
}
