/*
 * Renders a MudBlazor dialog through BuildRenderTree that shows Options.Url read-only, with
 * buttons to copy the URL or open it in a new window. Copy calls a page JavaScript function
 * through IJSRuntime. New Window passes the URL and the Options size to the injected
 * IWindowLauncher. Both then close the cascaded dialog with an Ok result carrying Options, while
 * Cancel closes it with a canceled result.
 */
using Tordaria.Contracts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Threading.Tasks;

namespace Tordaria.Components.Layout;

public class _NewWindowOptions : ComponentBase
{
    private const string CopyIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>";
    private const string WindowIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M11 11V3H5c-1.1 0-2 .9-2 2v6h8zm2 0h8V5c0-1.1-.9-2-2-2h-6v8zm-2 2H3v6c0 1.1.9 2 2 2h6v-8zm2 0v8h6c1.1 0 2-.9 2-2v-6h-8z\"/></g></g>";

    [Inject] private IJSRuntime _js { get; set; }
    [Inject] private IWindowLauncher _win { get; set; }

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; }
    [Parameter] public ConverseBlankOptions Options { get; set; }

    /// <summary>
    /// Sequence numbers are constant literals so Blazor's diff can match frames across renders, so
    /// keep them fixed and in source order rather than computing them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // DialogContent and DialogActions are RenderFragment parameters, so they are passed with
        // AddAttribute as lambdas that MudDialog invokes with its own builder.
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            // Options is read at render time, so it must be set before the first render or this
            // throws.
            content.AddComponentParameter(3, "Value", Options.Url);
            content.AddComponentParameter(4, "ReadOnly", true);
            content.AddComponentParameter(5, "Variant", Variant.Outlined);
            content.AddComponentParameter(6, "Margin", Margin.Dense);
            content.AddComponentParameter(7, "Label", "Local URL");
            content.CloseComponent();

            content.OpenComponent<MudStack>(9);
            content.AddComponentParameter(10, "Row", true);
            content.AddAttribute(11, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudButton>(12);
                // Creating the callback with this as receiver makes Blazor re-render this
                // component after the handler, including after the awaited Copy.
                row.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Copy));
                row.AddComponentParameter(14, "Size", Size.Small);
                row.AddComponentParameter(15, "Variant", Variant.Outlined);
                row.AddComponentParameter(16, "StartIcon", CopyIcon);
                row.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Copy URL")));
                row.CloseComponent();

                row.OpenComponent<MudSpacer>(20);
                row.CloseComponent();

                row.OpenComponent<MudButton>(22);
                row.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NewWindow));
                row.AddComponentParameter(24, "Size", Size.Small);
                row.AddComponentParameter(25, "Variant", Variant.Outlined);
                row.AddComponentParameter(26, "StartIcon", WindowIcon);
                row.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, "New Window")));
                row.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(29, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(30);
            actions.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddComponentParameter(32, "Color", Color.Error);
            actions.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, "Cancel")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The dialog closes only after the JavaScript call completes, so if the interop call throws,
    /// the exception propagates and the dialog stays open.
    /// </summary>
    private async Task Copy()
    {
        await _js.InvokeVoidAsync("copyToClipboard", Options.Url);

        // The Ok result hands the same Options instance back to the dialog's caller.
        MudDialog.Close(DialogResult.Ok(Options));
    }

    private void NewWindow()
    {
        // The title passed here is fixed, and only the URL and size come from Options.
        _win.Show(Options.Url, Options.Width, Options.Height, "Cyréna");

        MudDialog.Close(DialogResult.Ok(Options));
    }

    /// <summary>
    /// The canceled result lets the caller tell dismissal apart from the two Ok paths.
    /// </summary>
    private void Cancel() => MudDialog.Close(DialogResult.Cancel());
}
