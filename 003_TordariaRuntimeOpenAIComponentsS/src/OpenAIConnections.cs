using System.ClientModel;
using System.ClientModel.Primitives;
using Microsoft.Extensions.AI;
using Microsoft.Extensions.Configuration;
using OpenAI;
using Tordaria.Contracts;
using Tordaria.Runtime.OpenAI.Models;

namespace Tordaria.Runtime.OpenAI.Components;

/// <summary>
/// The saved OpenAI connections, kept by id under the key "tordaria.openai". The setting
/// "OpenAI:Endpoint" points the clients at another server; empty means OpenAI's own.
/// </summary>
public class OpenAIConnections : IConnectionProvider
{
    private readonly ISettingsService _settings;
    private readonly IHttpClientFactory _http;
    private readonly IConfiguration _config;

    public OpenAIConnections(ISettingsService settings, IHttpClientFactory http, IConfiguration config)
    {
        _settings = settings;
        _http = http;
        _config = config;
    }

    private Dictionary<string, OpenAIConnection> Read()
        => _settings.Read<Dictionary<string, OpenAIConnection>>("tordaria.openai") ?? new();

    /// <summary>
    /// Saves the connection under a new id and returns that id.
    /// </summary>
    public string Add(OpenAIConnection connection)
    {
        var all = Read();
        var id = Guid.NewGuid().ToString();
        all[id] = connection;
        _settings.Save("tordaria.openai", all);
        return id;
    }

    public IEnumerable<(string Id, string Name)> GetConnections() => Read().Select(x => (x.Key, x.Value.Model.DisplayName));

    public IChatClient? CreateChatClient(string id)
    {
        if (!Read().TryGetValue(id, out var c))
            return null;
        var options = new OpenAIClientOptions { Transport = new HttpClientPipelineTransport(_http.CreateClient("openai")) };
        if (!string.IsNullOrEmpty(_config["OpenAI:Endpoint"]))
            options.Endpoint = new Uri(_config["OpenAI:Endpoint"]!);
        var client = new OpenAIClient(new ApiKeyCredential(c.APIKey), options).GetChatClient(c.Model.ModelId).AsIChatClient();
        return new ChatClientBuilder(client).ConfigureOptions(o =>
        {
            o.Temperature = c.Model.Temperature;
            o.TopP = c.Model.TopP;
        }).Build();
    }
}
