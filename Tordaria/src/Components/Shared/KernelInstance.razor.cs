/*
 * After the first render only, sets _render and calls StateHasChanged, so a second render sees the
 * flag, while later renders return early.
 */
using Microsoft.AspNetCore.Components;

namespace Tordaria.Components.Shared;

public partial class KernelInstance
{
    [Parameter]
    public bool AutoRefocus { get; set; } = true;

    private bool _render { get; set; }
    protected override void OnAfterRender(bool firstRender)
    {
        if (!firstRender)
        {
            return;
        }

        _render = true;
        StateHasChanged();
    }
}
