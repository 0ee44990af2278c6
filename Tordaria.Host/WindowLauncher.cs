using System.Diagnostics;
using Tordaria.Contracts;
using Tordaria.Options;

namespace Tordaria.Host;

/// <summary>
/// Opens a URL in an app window by starting the browser command of the settings
/// (Tordaria:BrowserCommand, Tordaria:BrowserArguments).
/// </summary>
public class WindowLauncher(TordariaOptions options) : IWindowLauncher
{
    public void Show(string url, int width, int height, string title)
    {
        var arguments = options.BrowserArguments.Replace("{url}", url)
            .Replace("{width}", width.ToString()).Replace("{height}", height.ToString());
        Process.Start(new ProcessStartInfo(options.BrowserCommand, arguments) { UseShellExecute = false });
    }
}
