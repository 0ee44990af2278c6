using Tordaria.Contracts;

namespace Tordaria.Host;

/// <summary>
/// A shortcut that runs the given action.
/// </summary>
public class Shortcut(string category, string title, string description, string icon, Func<Task> onClick) : IShortcut
{
    public string Category => category;
    public string Title => title;
    public string Description => description;
    public string Icon => icon;
    public Task OnClick() => onClick();
}
