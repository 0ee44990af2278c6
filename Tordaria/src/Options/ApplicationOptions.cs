namespace Tordaria.Options;

/// <summary>
/// Application settings, stored under the key "tordaria.application".
/// </summary>
public class ApplicationOptions
{
    public bool DarkMode { get; set; } = true;
    public string? DefaultConnectionId { get; set; }
    public int ServerPort { get; set; } = 5055;
    public bool LaunchWindowOnStartup { get; set; }
    public bool UsePin { get; set; }
    public string? PinHash { get; set; }
}
