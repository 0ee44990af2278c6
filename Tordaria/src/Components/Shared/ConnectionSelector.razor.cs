/*
 * Offers the connections of all registered providers in one list and reports the chosen id through
 * ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Tordaria.Contracts;

namespace Tordaria.Components.Shared;

/// <summary>
/// Selects one of the saved connections of every runtime part.
/// </summary>
public partial class ConnectionSelector
{
    [Parameter]
    public string? Value { get; set; }

    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }

    [Inject]
    private IEnumerable<IConnectionProvider> _providers { get; set; } = null!;

    private IEnumerable<(string Id, string Name)> Connections => _providers.SelectMany(x => x.GetConnections());

    /// <summary>
    /// When no provider knows the id, the id itself is shown, for example for an id that is no
    /// longer saved.
    /// </summary>
    private string? NameOf(string? id) => Connections.Where(x => x.Id == id).Select(x => x.Name).FirstOrDefault() ?? id;

    private Task Changed(string? value)
    {
        Value = value;
        return ValueChanged.InvokeAsync(value);
    }
}
