using Microsoft.Extensions.AI;

namespace Tordaria.Contracts;

/// <summary>
/// Registered once per runtime part: lists that runtime's saved connections and makes the chat
/// client for one of them.
/// </summary>
public interface IConnectionProvider
{
    IEnumerable<(string Id, string Name)> GetConnections();

    /// <summary>
    /// Returns null when the id is not one of this runtime's connections.
    /// </summary>
    IChatClient? CreateChatClient(string id);
}
