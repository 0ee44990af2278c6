namespace Tordaria.Runtime.OpenAI.Models;

/// <summary>
/// An OpenAI model and the options sent with each request. The M-prefixed integers are the
/// sliders' steps behind the decimal options.
/// </summary>
public class OpenAIModel
{
    public string ModelId { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public int MTemperature { get; set; } = 10;
    public float Temperature => MTemperature / 10f;
    public int MTopP { get; set; } = 100;
    public float TopP => MTopP / 100f;
    public bool SupportImages { get; set; }
    public bool SupportFiles { get; set; }
}

/// <summary>
/// A saved OpenAI connection: the API key and the model it uses.
/// </summary>
public class OpenAIConnection
{
    public string APIKey { get; set; } = string.Empty;
    public OpenAIModel Model { get; set; } = new();
}
