/*
 * Drives the PIN flow end to end: the gate shown before routing, setting a PIN through two
 * matching entries, and clearing it when Use PIN is unticked. Stored hashes are built with the
 * base class's PinHash helper, and dialogs are looked for in a separately rendered
 * MudDialogProvider wherever the component under test does not host one.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Tordaria.Contracts;
using Tordaria.Host.Components;
using Tordaria.Options;
using Xunit;
using ApplicationSettings = Tordaria.Components.Shared.Settings;

namespace Tordaria.Tests;

public class PinTests : TordariaContext
{
    [Fact]
    public void NewSessionMeetsEnterPinBeforeAnyPage()
    {
        Settings.Save("tordaria.application", new ApplicationOptions { UsePin = true, PinHash = PinHash("1234") });
        // Navigating to /settings before rendering Routes checks that the PIN dialog hides even a
        // directly requested page.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/settings");
        IRenderedComponent<IComponent> cut = Render<Routes>();
        cut.WaitForElement(".mud-dialog");
        Assert.DoesNotContain("Application Settings", cut.Markup);

        // An empty submit is expected to be ignored rather than reported as a wrong PIN.
        Submit(cut, "Submit");
        Assert.DoesNotContain("Invalid PIN", cut.Markup);

        cut.Find(".mud-dialog input").Input("9999");
        Submit(cut, "Submit");
        cut.WaitForAssertion(() => Assert.Contains("Invalid PIN", cut.Markup));
        // A wrong PIN keeps exactly one dialog open instead of closing it or stacking another.
        Assert.Single(cut.FindAll(".mud-dialog"));

        cut.Find(".mud-dialog input").Input("1234");
        Submit(cut, "Submit");
        cut.WaitForAssertion(() => Assert.Contains("Application Settings", cut.Markup));
    }

    [Fact]
    public void ConfigurePinNeedsMatchingEntriesThenTheOldPin()
    {
        IRenderedComponent<IComponent> dialogs = Render<MudDialogProvider>();
        var cut = Render<ApplicationSettings>();
        cut.FindAll("input[type=checkbox]").Last().Change(true);
        Submit(cut, "Configure PIN");
        var inputs = dialogs.FindAll(".mud-dialog input");
        inputs[0].Input("1234");
        inputs[1].Input("4321");
        Submit(dialogs, "Submit");
        // Mismatched entries keep the dialog open; only the second field is then corrected to
        // match the first.
        Assert.Single(dialogs.FindAll(".mud-dialog"));
        dialogs.FindAll(".mud-dialog input")[1].Input("1234");
        Submit(dialogs, "Submit");
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")));
        // The stored PIN must be the first entry, and the earlier mismatched value must not
        // verify.
        Assert.True(Services.GetRequiredService<IPinService>().VerifyPin("1234"));
        Assert.False(Services.GetRequiredService<IPinService>().VerifyPin("4321"));

        // With a PIN set, Configure asks for the old one first.
        Submit(cut, "Configure PIN");
        Assert.Contains("PIN Required", dialogs.Markup);
    }

    [Fact]
    public void UntickingUsePinClearsTheHashOnlyWhenThePinIsGiven()
    {
        Settings.Save("tordaria.application", new ApplicationOptions { UsePin = true, PinHash = PinHash("1234") });
        IRenderedComponent<IComponent> dialogs = Render<MudDialogProvider>();
        var cut = Render<ApplicationSettings>();

        cut.FindAll("input[type=checkbox]").Last().Change(false);
        // Dismissing the PIN prompt through its overlay must leave the stored hash unchanged.
        dialogs.Find(".mud-overlay").Click();
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")));
        Assert.Equal(PinHash("1234"), Application.PinHash);

        cut.FindAll("input[type=checkbox]").Last().Change(false);
        dialogs.Find(".mud-dialog input").Input("1234");
        Submit(dialogs, "Submit");
        // Only after the correct PIN are both the hash and the Use PIN flag cleared.
        dialogs.WaitForAssertion(() => Assert.Null(Application.PinHash));
        Assert.False(Application.UsePin);
    }
}
