/*
 * Checks the shortcut menu and the New Window dialog with a recording launcher in place of the
 * real window launcher. Each Show call is appended to _shown, so a test can assert the URL and
 * size of every window it asked for.
 */
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Tordaria.Components.Shared;
using Tordaria.Contracts;
using Xunit;

namespace Tordaria.Tests;

public class WindowTests : TordariaContext
{
    private readonly List<(string Url, int Width, int Height)> _shown = new();

    public WindowTests()
    {
        // Added after the base constructor's registrations, so resolving a single IWindowLauncher
        // yields this recorder.
        Services.AddSingleton<IWindowLauncher>(new Launcher(_shown));
    }

    /// <summary>
    /// Single throws unless exactly one shortcut carries the title.
    /// </summary>
    private IShortcut Shortcut(string title) => Services.GetServices<IShortcut>().Single(x => x.Title == title);

    [Fact]
    public void ShortcutMenuListsItsItemsAndRunsTheClickedOne()
    {
        IRenderedComponent<IComponent> popovers = Render<MudPopoverProvider>();
        var cut = Render<_ShortcutViewer>(p => p
            .Add(x => x.Category, "Application")
            .Add(x => x.Shortcuts, Services.GetServices<IShortcut>()));
        // The menu items render in the popover provider, not in the viewer's own markup.
        cut.Find(".mud-paper").Click();
        var items = popovers.FindAll(".mud-menu-item");
        Assert.Equal(2, items.Count);
        Assert.Contains("Change the application settings", items[0].TextContent);

        items[0].Click();
        popovers.WaitForAssertion(() => Assert.Equal("/settings", Services.GetRequiredService<BunitNavigationManager>().History.FirstOrDefault()?.Uri));
        // After an item runs, the menu is expected to close.
        Assert.Empty(popovers.FindAll(".mud-menu-item"));
    }

    [Fact]
    public async Task NewWindowDialogCopiesOrOpensTheLocalUrl()
    {
        IRenderedComponent<IComponent> dialogs = Render<MudDialogProvider>();
        await dialogs.InvokeAsync(() => Shortcut("New Window").OnClick());
        Assert.Equal("http://localhost/", dialogs.Find(".mud-dialog input").GetAttribute("value"));
        Submit(dialogs, "Copy URL");
        Assert.Equal("http://localhost/", JSInterop.VerifyInvoke("copyToClipboard").Arguments[0]);
        Assert.Empty(dialogs.FindAll(".mud-dialog"));

        await dialogs.InvokeAsync(() => Shortcut("New Window").OnClick());
        Submit(dialogs, "Cancel");
        await dialogs.InvokeAsync(() => Shortcut("New Window").OnClick());
        dialogs.FindAll(".mud-dialog button").Single(x => x.TextContent.Contains("New Window")).Click();
        // The window is expected at a fixed 1280 by 800 size.
        Assert.Equal([("http://localhost/", 1280, 800)], _shown);
        // A single copy across all three dialogs shows that Cancel and New Window do not copy.
        Assert.Single(JSInterop.Invocations, x => x.Identifier == "copyToClipboard");
        Assert.Empty(dialogs.FindAll(".mud-dialog"));
    }

    private class Launcher(List<(string, int, int)> shown) : IWindowLauncher
    {
        public void Show(string url, int width, int height, string title) => shown.Add((url, width, height));
    }
}
