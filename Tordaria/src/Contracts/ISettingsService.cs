namespace Tordaria.Contracts;

/// <summary>
/// Stores settings models by key; a key that was never saved reads as null.
/// </summary>
public interface ISettingsService
{
    T? Read<T>(string key);
    void Save<T>(string key, T model);
}
