/*
 * Shows docked content in a right-hand drawer, with one tab for each request received from the
 * injected docking service. On initialization the component registers AddRequest with that
 * service, and each request is appended to _requests and opens the drawer. BuildRenderTree draws
 * the drawer, whose content is the tab strip built from _requests. The header's close button runs
 * CloseAll, which notifies every request and empties the list. _show and _requests together decide
 * whether tabs appear.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Tordaria.Attributes;
using Tordaria.Components.Core;
using Tordaria.Contracts;
using Tordaria.Extensions;
using Tordaria.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Tordaria.Components.Shared
{
	public class Docking : KernelComponentBase
    {
        [KernelInject]
        private IDockingService _dock { get; set; } = null!;

        /// <summary>
        /// Drawer open state: AddRequest sets it, CloseAll clears it, and OpenChanged writes it
        /// back when the drawer changes it itself.
        /// </summary>
        private bool _show { get; set; } = false;

        /// <summary>
        /// Requests in arrival order, which is also the tab order.
        /// </summary>
        private List<IDockingService.DockRequest> _requests = new List<IDockingService.DockRequest>();

        protected override void OnInitialized()
        {
            // Registration happens once per component instance, and from then on each request the
            // service raises reaches AddRequest.
            _dock.OnDockRequest(AddRequest);
        }

        private void AddRequest(IDockingService.DockRequest request)
        {
            // There is no duplicate check, so the same request added twice gives two tabs.
            // The request can arrive outside the renderer's dispatcher, so the list change and the
            // re-render go through InvokeAsync, where rendering and CloseAll also run.
            InvokeAsync(() =>
            {
                _requests.Add(request);
                _show = true;
                StateHasChanged();
            });
        }

        private Task CloseAll()
        {
            // OnClose runs for each request before the list is cleared, so every owner is told
            // that its tab is gone.
            foreach (var request in _requests)
                request.OnClose();
            _show = false;
            _requests.Clear();
            StateHasChanged();
            return Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDrawer>(0);
            builder.AddComponentParameter(1, "Width", "60%");
            builder.AddComponentParameter(2, "Class", "mud-height-full");
            builder.AddComponentParameter(3, "Anchor", Anchor.End);
            builder.AddComponentParameter(4, "Fixed", false);
            builder.AddComponentParameter(5, "Elevation", 0);
            builder.AddComponentParameter(6, "Variant", DrawerVariant.Persistent);
            builder.AddComponentParameter(7, "Open", _show);
            // Closing the drawer this way only sets _show to false and keeps _requests, so the old
            // tabs come back alongside the next request.
            builder.AddComponentParameter(8, "OpenChanged", EventCallback.Factory.Create<bool>(this, (bool e) => _show = e));
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)RenderTabs);
            builder.CloseComponent();
        }

        private void RenderTabs(RenderTreeBuilder builder)
        {
            // Both checks are needed: an empty list gives no tabs even when the drawer is open,
            // and a closed drawer renders no tabs even when requests are kept.
            if (_requests.Count > 0 && _show)
            {
                builder.OpenComponent<MudTabs>(0);
                builder.AddComponentParameter(1, "Class", "h-100");
                builder.AddComponentParameter(2, "ApplyEffectsToContainer", true);
                builder.AddComponentParameter(3, "TabPanelsClass", "h-100-48");
                // The MudTabs argument is ignored, so the header is always the same close button.
                builder.AddComponentParameter(4, "Header", (RenderFragment<MudTabs>)(tabs => RenderHeader));
                builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderPanels);
                builder.CloseComponent();
            }
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", "Close");
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<MudIconButton>(0);
                b.AddComponentParameter(1, "Icon", Icons.Material.Outlined.Close);
                b.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAll));
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderPanels(RenderTreeBuilder builder)
        {
            foreach (IDockingService.DockRequest request in _requests)
            {
                builder.OpenComponent<MudTabPanel>(0);
                builder.AddComponentParameter(1, "Text", request.Title);
                builder.AddComponentParameter(2, "Class", "h-100");
                builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenElement(0, "div");
                    b.AddAttribute(1, "class", "h-100 overflow-auto");
                    // Each panel renders the request's Component, passing the Kernel under the
                    // parameter name Kernel.
                    b.AddContent(2, this.Render(request.Component, new Dictionary<string, object> { { "Kernel", Kernel } }));
                    b.CloseElement();
                }));
                builder.CloseComponent();
            }
        }
    }
}
