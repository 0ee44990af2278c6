using Tordaria.Contracts;

namespace Tordaria.Services;

/// <summary>
/// Hands each dock request to every handler; one instance lives in each Kernel's services.
/// </summary>
public class DockingService : IDockingService
{
    private Action<IDockingService.DockRequest>? _handlers;

    public void OnDockRequest(Action<IDockingService.DockRequest> handler) => _handlers += handler;

    public void Dock(IDockingService.DockRequest request) => _handlers?.Invoke(request);
}
