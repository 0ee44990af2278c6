namespace Tordaria.Contracts;

/// <summary>
/// What the New Window dialog shows and opens.
/// </summary>
public class ConverseBlankOptions
{
    public string Url { get; set; } = string.Empty;
    public int Width { get; set; }
    public int Height { get; set; }
}
