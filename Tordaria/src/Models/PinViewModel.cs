namespace Tordaria.Models;

/// <summary>
/// The entries of the PIN dialogs.
/// </summary>
public class PinViewModel
{
    public string ConfirmOldPin { get; set; } = string.Empty;
    public string NewPin { get; set; } = string.Empty;
    public string ConfirmNewPin { get; set; } = string.Empty;
}
