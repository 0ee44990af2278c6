namespace Tordaria.Options;

/// <summary>
/// The start's own settings, bound from the "Tordaria" configuration section.
/// </summary>
public class TordariaOptions
{
    public string DataFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tordaria");
    public string BrowserCommand { get; set; } = "chromium";
    public string BrowserArguments { get; set; } = "--app={url} --window-size={width},{height}";
}
