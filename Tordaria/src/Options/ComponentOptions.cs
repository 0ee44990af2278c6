namespace Tordaria.Options;

/// <summary>
/// Components registered for the settings page, each shown in the tab of its Section.
/// </summary>
public class ComponentOptions
{
    public static bool IsServer { get; set; }

    private readonly List<SettingsComponent> _settings = new();

    public ComponentOptions AddSettingsComponent(string? section, int order, Type component)
    {
        _settings.Add(new SettingsComponent(section, order, component));
        return this;
    }

    public IEnumerable<SettingsComponent> GetSettingsComponents() => _settings;

    public record SettingsComponent(string? Section, int Order, Type Component);
}
