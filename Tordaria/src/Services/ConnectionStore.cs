using Microsoft.Extensions.AI;
using Tordaria.Contracts;

namespace Tordaria.Services;

/// <summary>
/// A runtime's saved connections, kept by id under one settings key.
/// </summary>
public abstract class ConnectionStore<T> : IConnectionProvider
{
    private readonly ISettingsService _settings;
    private readonly string _key;

    protected ConnectionStore(ISettingsService settings, string key)
    {
        _settings = settings;
        _key = key;
    }

    protected Dictionary<string, T> Read() => _settings.Read<Dictionary<string, T>>(_key) ?? new();

    /// <summary>
    /// Saves the connection under a new id and returns that id.
    /// </summary>
    public string Add(T connection)
    {
        var all = Read();
        var id = Guid.NewGuid().ToString();
        all[id] = connection;
        _settings.Save(_key, all);
        return id;
    }

    public abstract IEnumerable<(string Id, string Name)> GetConnections();

    public abstract IChatClient? CreateChatClient(string id);
}
