namespace Tordaria.Options;

/// <summary>
/// Look of the page, stored under the key "customization".
/// </summary>
public class Customization
{
    public Background Background { get; set; } = new();
}

public class Background
{
    public string? BackgroundColor { get; set; }
    public double BackgroundOpacity { get; set; } = 1;
    public string? BackgroundImage { get; set; }
}
