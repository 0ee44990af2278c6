using System.Globalization;
using Microsoft.AspNetCore.Components;

namespace Tordaria.Extensions;

public static class ComponentExtensions
{
    /// <summary>
    /// A fragment that renders the given component type with the given parameters.
    /// </summary>
    public static RenderFragment Render(this ComponentBase component, Type type, IDictionary<string, object>? parameters = null)
        => builder =>
        {
            builder.OpenComponent(0, type);
            foreach (var p in parameters ?? new Dictionary<string, object>())
                builder.AddComponentParameter(1, p.Key, p.Value);
            builder.CloseComponent();
        };

    /// <summary>
    /// "#1e88e5" gives "30, 136, 229"; anything but a six-digit hex colour throws.
    /// </summary>
    public static string ToCssRgbFromHex(this string hex)
    {
        var value = hex.TrimStart('#');
        if (value.Length != 6)
            throw new FormatException($"'{hex}' is not a hex colour.");
        var rgb = int.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return $"{rgb >> 16 & 0xFF}, {rgb >> 8 & 0xFF}, {rgb & 0xFF}";
    }

    public static string ToCssFloat(this double value) => value.ToString(CultureInfo.InvariantCulture);
}
