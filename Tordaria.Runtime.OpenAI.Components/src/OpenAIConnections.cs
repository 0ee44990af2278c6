/*
 * Lists the saved OpenAI connections by model display name and builds a chat client for one of
 * them. Requests go through the named "openai" HttpClient with the connection's key, its
 * temperature and its top-p. They go to the endpoint from OpenAI:Endpoint when that is set.
 */
using System.ClientModel;
using System.ClientModel.Primitives;
using Microsoft.Extensions.AI;
using Microsoft.Extensions.Configuration;
using OpenAI;
using Tordaria.Contracts;
using Tordaria.Services;
using Tordaria.Runtime.OpenAI.Models;

namespace Tordaria.Runtime.OpenAI.Components;

/// <summary>
/// The saved OpenAI connections, kept by id under the key "tordaria.openai". The setting
/// "OpenAI:Endpoint" points the clients at another server; empty means OpenAI's own.
/// </summary>
public class OpenAIConnections : ConnectionStore<OpenAIConnection>
{
    private readonly IHttpClientFactory _http;
    private readonly IConfiguration _config;

    public OpenAIConnections(ISettingsService settings, IHttpClientFactory http, IConfiguration config)
        : base(settings, "tordaria.openai")
    {
        _http = http;
        _config = config;
    }

    public override IEnumerable<(string Id, string Name)> GetConnections() => Read().Select(x => (x.Key, x.Value.Model.DisplayName));

    public override IChatClient? CreateChatClient(string id)
    {
        if (!Read().TryGetValue(id, out var c))
            return null;
        // Routing the OpenAI client through the factory's HttpClient lets a handler configured for
        // the "openai" name see each request, as the tests do.
        var options = new OpenAIClientOptions { Transport = new HttpClientPipelineTransport(_http.CreateClient("openai")) };
        if (!string.IsNullOrEmpty(_config["OpenAI:Endpoint"]))
            options.Endpoint = new Uri(_config["OpenAI:Endpoint"]!);
        var client = new OpenAIClient(new ApiKeyCredential(c.APIKey), options).GetChatClient(c.Model.ModelId).AsIChatClient();
        return new ChatClientBuilder(client).ConfigureOptions(o =>
        {
            // MTemperature 7 gives 0.7 and MTopP 80 gives 0.8; no token limit is set for this
            // runtime.
            o.Temperature = c.Model.Temperature;
            o.TopP = c.Model.TopP;
        }).Build();
    }
}
