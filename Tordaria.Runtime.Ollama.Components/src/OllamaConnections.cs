/*
 * Lists the saved Ollama connections by name and builds a chat client for one of them. The client
 * talks to the connection's endpoint through the named "ollama" HttpClient, and each request
 * carries the saved sampling options.
 */
using Microsoft.Extensions.AI;
using OllamaSharp;
using OllamaSharp.Models;
using Tordaria.Contracts;
using Tordaria.Services;
using Tordaria.Runtime.Ollama.Models;

namespace Tordaria.Runtime.Ollama.Components;

/// <summary>
/// The saved Ollama connections, kept by id under the key "tordaria.ollama".
/// </summary>
public class OllamaConnections : ConnectionStore<OllamaConnectionInfo>
{
    private readonly IHttpClientFactory _http;

    public OllamaConnections(ISettingsService settings, IHttpClientFactory http)
        : base(settings, "tordaria.ollama")
    {
        _http = http;
    }

    public override IEnumerable<(string Id, string Name)> GetConnections() => Read().Select(x => (x.Key, x.Value.Name));

    public override IChatClient? CreateChatClient(string id)
    {
        // Unknown ids give null, as IConnectionProvider requires; the stored connections are read
        // again on each call.
        if (!Read().TryGetValue(id, out var c))
            return null;
        var http = _http.CreateClient("ollama");
        http.BaseAddress = new Uri(c.Endpoint);
        if (!string.IsNullOrEmpty(c.APIKey))
            http.DefaultRequestHeaders.Authorization = new("Bearer", c.APIKey);
        return new ChatClientBuilder(new OllamaApiClient(http, c.ModelId)).ConfigureOptions(o =>
        {
            // These values come from the slider steps: MTemperature 5 gives 0.5, and MMinP 10
            // gives 0.1.
            o.Temperature = c.Temperature;
            o.TopK = c.TopK;
            o.TopP = c.TopP;
            o.MaxOutputTokens = c.NumPredict;
            o.AdditionalProperties ??= new();
            o.AdditionalProperties[OllamaOption.MinP.Name] = c.MinP;
            o.AdditionalProperties[OllamaOption.NumCtx.Name] = c.NumContext;
            // When Thinking is null this is left out, so no think field is sent.
            if (c.Thinking is not null)
                o.AdditionalProperties[OllamaOption.Think.Name] = c.Thinking;
        }).Build();
    }
}
