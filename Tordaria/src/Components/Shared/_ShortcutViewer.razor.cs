/*
 * Opens and closes a shortcut list for one category, and clicking a shortcut closes the list
 * before awaiting that shortcut's own click handler.
 */
using Tordaria.Contracts;
using Microsoft.AspNetCore.Components;

namespace Tordaria.Components.Shared;

public partial class _ShortcutViewer
{
    [Parameter]
    [EditorRequired]
    public string Category { get; set; }

    [Parameter]
    [EditorRequired]
    public IEnumerable<IShortcut> Shortcuts { get; set; }

    private bool _open;
    private void Toggle() => _open = !_open;

    private async Task OnClick(IShortcut item)
    {
        _open = false;
        await item.OnClick();
    }
}
