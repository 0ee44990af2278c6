namespace Tordaria.Options;

/// <summary>
/// Tells HeadOutlet that the stored customization has changed.
/// </summary>
public class HeadOutletStateChangeTracker
{
    public event EventHandler? OnChanged;

    public void Changed() => OnChanged?.Invoke(this, EventArgs.Empty);
}
