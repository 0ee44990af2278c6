/*
 * Keeps one conversation in memory and sends all of it to the injected chat client on each send.
 * The replies, or the error text as a system message, are appended in order.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.AI;
using MudBlazor;
using Tordaria.Attributes;

namespace Tordaria.Components.Shared;

/// <summary>
/// Sends the whole conversation to the Kernel's chat client and shows each reply under its
/// message.
/// </summary>
public partial class Chat
{
    [Microsoft.AspNetCore.Components.Parameter]
    public bool AutoRefocus { get; set; }

    [KernelInject]
    private IChatClient _client { get; set; } = null!;

    private readonly List<ChatMessage> _messages = new();
    private MudTextField<string> _input = null!;
    private string? _text;
    private bool _busy;

    private async Task KeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter" && !e.ShiftKey)
            await Send();
    }

    private async Task Send()
    {
        // The busy flag drops sends while a reply is pending, and blank input is ignored without
        // calling the client.
        if (_busy || string.IsNullOrWhiteSpace(_text))
            return;
        _busy = true;
        _messages.Add(new ChatMessage(ChatRole.User, _text));
        _text = string.Empty;
        // Rendering before the await shows the user's message and the cleared box at once.
        StateHasChanged();
        try
        {
            var response = await _client.GetResponseAsync(_messages.ToList());
            _messages.AddRange(response.Messages);
        }
        catch (Exception ex)
        {
            _messages.Add(new ChatMessage(ChatRole.System, ex.Message));
        }
        _busy = false;
        StateHasChanged();
        if (AutoRefocus)
            await _input.FocusAsync();
    }
}
