namespace Tordaria.Runtime.Ollama.Models;

/// <summary>
/// A saved Ollama connection: where the server is, which model, and the options sent with each
/// request. The M-prefixed integers are the sliders' steps behind the decimal options.
/// </summary>
public class OllamaConnectionInfo
{
    public string Endpoint { get; set; } = string.Empty;
    public string ModelId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? APIKey { get; set; }
    public int NumPredict { get; set; } = 128;
    public int NumContext { get; set; } = 4000;
    public int MTemperature { get; set; } = 2;
    public float Temperature => MTemperature / 10f;
    public int TopK { get; set; } = 40;
    public int MTopP { get; set; } = 90;
    public float TopP => MTopP / 100f;
    public int MMinP { get; set; }
    public float MinP => MMinP / 100f;
    public string? Thinking { get; set; }
    public bool SupportsImage { get; set; }
    public bool SupportsFile { get; set; }
}
