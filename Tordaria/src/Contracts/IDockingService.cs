namespace Tordaria.Contracts;

/// <summary>
/// Carries requests to show a component in the docking drawer of one Kernel.
/// </summary>
public interface IDockingService
{
    void OnDockRequest(Action<DockRequest> handler);
    void Dock(DockRequest request);

    public class DockRequest
    {
        public string Title { get; set; } = string.Empty;
        public Type Component { get; set; } = null!;
        public Action OnClose { get; set; } = () => { };
    }
}
