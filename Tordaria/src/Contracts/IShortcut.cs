namespace Tordaria.Contracts;

/// <summary>
/// An entry of a shortcut menu; shortcuts are grouped into menus by Category.
/// </summary>
public interface IShortcut
{
    string Category { get; }
    string Title { get; }
    string Description { get; }
    string Icon { get; }
    Task OnClick();
}
