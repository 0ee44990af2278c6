namespace Tordaria.Contracts;

/// <summary>
/// Opens a URL in an application window of the given size.
/// </summary>
public interface IWindowLauncher
{
    void Show(string url, int width, int height, string title);
}
