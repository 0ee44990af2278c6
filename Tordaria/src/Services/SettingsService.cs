using System.Text.Json;
using Tordaria.Contracts;
using Tordaria.Options;

namespace Tordaria.Services;

/// <summary>
/// Keeps each settings model as a JSON file named after its key in the data folder.
/// </summary>
public class SettingsService : ISettingsService
{
    private readonly TordariaOptions _options;

    public SettingsService(TordariaOptions options)
    {
        _options = options;
    }

    private string PathOf(string key) => Path.Combine(_options.DataFolder, key + ".json");

    public T? Read<T>(string key)
    {
        var path = PathOf(key);
        return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : default;
    }

    public void Save<T>(string key, T model)
    {
        Directory.CreateDirectory(_options.DataFolder);
        File.WriteAllText(PathOf(key), JsonSerializer.Serialize(model));
    }
}
