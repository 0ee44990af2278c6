/*
 * Tests the connection setup pages, the two chat client factories, the choice of default
 * connection, and the chat and docking UI, all through the TordariaContext base. HTTP traffic
 * stays in the process: Handle replaces the primary handler of a named client with a
 * RecordingHandler. That handler keeps each request and its body and returns a canned reply. The
 * chat and docking tests instead build a bare Kernel whose services hold an EchoClient and a
 * DockingService.
 */
using System.Net;
using System.Text.Json.Nodes;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.AI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel;
using MudBlazor;
using Tordaria.Components.Shared;
using Tordaria.Contracts;
using Tordaria.Host.Components;
using Tordaria.Runtime.Ollama.Components;
using Tordaria.Runtime.Ollama.Components.Pages;
using Tordaria.Runtime.Ollama.Models;
using Tordaria.Runtime.OpenAI.Components;
using Tordaria.Runtime.OpenAI.Components.Pages;
using Tordaria.Runtime.OpenAI.Models;
using Tordaria.Services;
using Xunit;
using ApplicationSettings = Tordaria.Components.Shared.Settings;

namespace Tordaria.Tests;

public class ConnectionTests : TordariaContext
{
    /// <summary>
    /// One complete Ollama chat reply whose content "ok" is what the tests check for.
    /// </summary>
    private const string OllamaReply = """{"model":"m","created_at":"2026-01-01T00:00:00Z","message":{"role":"assistant","content":"ok"},"done":true,"done_reason":"stop"}""";
    /// <summary>
    /// A non-streaming OpenAI chat completion whose content is "ok".
    /// </summary>
    private const string OpenAIReply = """{"id":"x","object":"chat.completion","created":1,"model":"g","choices":[{"index":0,"message":{"role":"assistant","content":"ok"},"finish_reason":"stop"}]}""";

    /// <summary>
    /// Sets OpenAI:Endpoint so the OpenAI client's requests go to openai.test, which the endpoint
    /// test checks.
    /// </summary>
    public ConnectionTests() : base(new() { ["OpenAI:Endpoint"] = "http://openai.test/v1" })
    {
    }

    /// <summary>
    /// Configuring the primary handler of the named client makes the real client code send through
    /// the recorder; each test calls this before resolving its provider.
    /// </summary>
    private RecordingHandler Handle(string client, string reply)
    {
        var handler = new RecordingHandler(reply);
        Services.AddHttpClient(client).ConfigurePrimaryHttpMessageHandler(() => handler);
        return handler;
    }

    /// <summary>
    /// Picks the one registered provider of type T from all IConnectionProvider registrations;
    /// Single fails the test if it is missing or registered twice.
    /// </summary>
    private T Provider<T>() => Services.GetServices<IConnectionProvider>().OfType<T>().Single();

    /// <summary>
    /// The tests read the first history entry as the most recent navigation.
    /// </summary>
    private string? LastNavigation => Services.GetRequiredService<BunitNavigationManager>().History.FirstOrDefault()?.Uri;

    [Fact]
    public void OllamaSetupRefusesEmptyFieldsThenSavesTheDefaultAndOpensHome()
    {
        // Dialogs render only inside a MudDialogProvider, so it is rendered first and then
        // searched for their inputs.
        IRenderedComponent<IComponent> dialogs = Render<MudDialogProvider>();
        Render<OllamaSetup>();
        dialogs.WaitForElement(".mud-dialog");
        // Submitting with the fields empty must leave the one dialog open.
        Submit(dialogs, "Submit");
        Assert.Single(dialogs.FindAll(".mud-dialog"));

        // Inputs 1 and 2 are filled by position; input 0 is left as the page shows it.
        dialogs.FindAll(".mud-dialog input")[1].Change("llama3");
        dialogs.FindAll(".mud-dialog input")[2].Change("Local");
        Submit(dialogs, "Submit");
        dialogs.WaitForAssertion(() => Assert.Equal("/", LastNavigation));
        // The saved connection must be the only one, and its id must be the stored default.
        Assert.Equal([(Application.DefaultConnectionId!, "Local")], Provider<OllamaConnections>().GetConnections());
    }

    [Fact]
    public void OpenAISetupRefusesAnEmptyKeyThenSavesTheDefault()
    {
        IRenderedComponent<IComponent> dialogs = Render<MudDialogProvider>();
        IRenderedComponent<IComponent> cut = Render<OpenAISetup>();
        // An empty key must stop the page before any dialog opens.
        Submit(cut, "Next");
        Assert.Empty(dialogs.FindAll(".mud-dialog"));

        cut.Find("input").Change("sk-test");
        Submit(cut, "Next");
        // After a valid key the model dialog opens, and its inputs are filled by position.
        dialogs.FindAll(".mud-dialog input")[0].Change("gpt");
        dialogs.FindAll(".mud-dialog input")[1].Change("Cloud");
        Submit(dialogs, "Submit");
        dialogs.WaitForAssertion(() => Assert.Equal("/", LastNavigation));
        Assert.Equal([(Application.DefaultConnectionId!, "Cloud")], Provider<OpenAIConnections>().GetConnections());
    }

    [Fact]
    public async Task OllamaClientSendsTheKeyAndEveryOption()
    {
        var handler = Handle("ollama", OllamaReply);
        var ollama = Provider<OllamaConnections>();
        // MTemperature 5, MTopP 50 and MMinP 10 should arrive as 0.5, 0.5 and 0.1.
        var id = ollama.Add(new OllamaConnectionInfo
        {
            Endpoint = "http://ollama.test", ModelId = "m", Name = "n", APIKey = "key", MTemperature = 5, TopK = 20,
            MTopP = 50, MMinP = 10, NumPredict = 256, NumContext = 8000, Thinking = "low"
        });
        // An id that was never saved gives null rather than a client.
        Assert.Null(ollama.CreateChatClient("other"));
        Assert.Equal("ok", (await ollama.CreateChatClient(id)!.GetResponseAsync("hi")).Text);

        // Single also proves that one call makes exactly one HTTP request.
        var (request, body) = handler.Requests.Single();
        Assert.Equal("Bearer key", request.Headers.Authorization?.ToString());
        var json = JsonNode.Parse(body)!;
        var options = json["options"]!;
        Assert.Equal(("m", "low"), ((string?)json["model"], (string?)json["think"]));
        // Rounding to three places absorbs float error, since 0.1f read as a double is
        // 0.10000000149.
        Assert.Equal((0.5, 20, 0.5, 0.1, 256, 8000),
            (Math.Round((double)options["temperature"]!, 3), (int)options["top_k"]!, Math.Round((double)options["top_p"]!, 3),
             Math.Round((double)options["min_p"]!, 3), (int)options["num_predict"]!, (int)options["num_ctx"]!));
    }

    [Fact]
    public async Task OpenAIClientSendsTheKeyAndOptionsToTheConfiguredEndpoint()
    {
        var handler = Handle("openai", OpenAIReply);
        var openai = Provider<OpenAIConnections>();
        var id = openai.Add(new OpenAIConnection { APIKey = "sk", Model = new OpenAIModel { ModelId = "g", MTemperature = 7, MTopP = 80 } });
        Assert.Equal("ok", (await openai.CreateChatClient(id)!.GetResponseAsync("hi")).Text);

        var (request, body) = handler.Requests.Single();
        // The path is appended to the configured endpoint, which proves OpenAI:Endpoint replaced
        // the default server.
        Assert.Equal("http://openai.test/v1/chat/completions", request.RequestUri!.ToString());
        Assert.Equal("Bearer sk", request.Headers.Authorization?.ToString());
        var json = JsonNode.Parse(body)!;
        Assert.Equal(("g", 0.7, 0.8), ((string?)json["model"], Math.Round((double)json["temperature"]!, 3), Math.Round((double)json["top_p"]!, 3)));
    }

    [Fact]
    public void ChosenDefaultConnectionIsShownAndHomeChatsWithIt()
    {
        var handler = Handle("ollama", OllamaReply);
        var ollama = Provider<OllamaConnections>();
        ollama.Add(new OllamaConnectionInfo { Endpoint = "http://ollama.test", ModelId = "a", Name = "A" });
        // With two connections saved, selecting B shows the choice is not simply the first entry.
        var b = ollama.Add(new OllamaConnectionInfo { Endpoint = "http://ollama.test", ModelId = "b", Name = "B" });

        var select = Render<ApplicationSettings>().FindComponent<MudSelect<string>>();
        // Raising ValueChanged as the select would stores B as the default without opening the
        // dropdown.
        select.InvokeAsync(() => select.Instance.ValueChanged.InvokeAsync(b));
        Assert.Equal(b, Application.DefaultConnectionId);
        // The select must display the connection's name, not its id.
        Assert.Equal("B", select.Find("input").GetAttribute("value"));

        // Home must now chat through B, so the recorded request names model "b".
        var home = Render<Home>();
        home.WaitForElement("input[placeholder=Message]").Input("hi");
        Submit(home, "Send");
        home.WaitForAssertion(() => Assert.Contains("ok", home.Find(".chat-message:last-child").TextContent));
        var json = JsonNode.Parse(handler.Requests.Single().Body)!;
        Assert.Equal("b", (string?)json["model"]);
        // B has no Thinking, so no think field may be sent.
        Assert.Null(json["think"]);
    }

    [Fact]
    public void HomeWithoutAKnownDefaultConnectionGoesToGettingStarted()
    {
        // A default id that no provider knows must send Home to the setup page.
        Settings.Save("tordaria.application", new Tordaria.Options.ApplicationOptions { DefaultConnectionId = "gone" });
        Render<Home>();
        Assert.Equal("/app-setup", LastNavigation);
    }

    [Fact]
    public void ChatShowsEachReplyUnderItsMessageAndSkipsEmptyOnes()
    {
        var client = new EchoClient();
        var cut = Render<KernelInstance>(p => p.Add(x => x.Kernel, KernelOf(client)));
        // The blank middle entry must produce no message and no client call, so two calls and four
        // messages are expected.
        foreach (var text in new[] { "one", "  ", "two" })
        {
            cut.WaitForElement("input[placeholder=Message]").Input(text);
            // Enter without Shift is what triggers a send.
            cut.Find("input[placeholder=Message]").KeyDown(new KeyboardEventArgs { Key = "Enter" });
        }
        cut.WaitForAssertion(() => Assert.Equal(new[] { "one", "re: one", "two", "re: two" },
            cut.FindAll(".chat-message .mud-typography-body1").Select(x => x.TextContent)));
        Assert.Equal(2, client.Calls);
        // Expects the input to be refocused after each of the two replies.
        Assert.Equal(2, JSInterop.VerifyFocusAsyncInvoke(2).Count);
    }

    [Fact]
    public void DockRequestsOpenOneTabEachAndCloseCallsEveryOnClose()
    {
        var kernel = KernelOf(new EchoClient());
        var cut = Render<KernelInstance>(p => p.Add(x => x.Kernel, kernel));
        cut.WaitForElement("input[placeholder=Message]");
        var dock = kernel.Services.GetRequiredService<IDockingService>();
        var closed = 0;
        // Dock runs the handlers, which change the UI, so it is called on the renderer's
        // dispatcher.
        cut.InvokeAsync(() =>
        {
            dock.Dock(new() { Title = "First", Component = typeof(Chat), OnClose = () => closed++ });
            dock.Dock(new() { Title = "Second", Component = typeof(Chat), OnClose = () => closed++ });
        });
        cut.WaitForAssertion(() => Assert.Equal(new[] { "First", "Second" }, cut.FindAll(".mud-tab").Select(x => x.TextContent.Trim())));
        Assert.True(cut.FindComponent<MudDrawer>().Instance.Open);

        // The docking panel's close button must run both OnClose actions, close the drawer and
        // remove the tabs.
        cut.FindComponent<Docking>().FindComponent<MudIconButton>().Find("button").Click();
        Assert.Equal(2, closed);
        Assert.False(cut.FindComponent<MudDrawer>().Instance.Open);
        Assert.Empty(cut.FindAll(".mud-tab"));
    }

    /// <summary>
    /// Only the chat client and the docking service are in this kernel's services, so KernelInject
    /// properties can resolve nothing else.
    /// </summary>
    private static Kernel KernelOf(IChatClient client) => new(new ServiceCollection()
        .AddSingleton(client)
        .AddSingleton<IDockingService>(new DockingService())
        .BuildServiceProvider());

    private class EchoClient : IChatClient
    {
        public int Calls;

        public Task<ChatResponse> GetResponseAsync(IEnumerable<ChatMessage> messages, ChatOptions? options = null, CancellationToken cancellationToken = default)
        {
            Calls++;
            // Answers "re: " plus the last message, so "one" gives "re: one", and counts each
            // call.
            return Task.FromResult(new ChatResponse(new ChatMessage(ChatRole.Assistant, "re: " + messages.Last().Text)));
        }

        public IAsyncEnumerable<ChatResponseUpdate> GetStreamingResponseAsync(IEnumerable<ChatMessage> messages, ChatOptions? options = null, CancellationToken cancellationToken = default)
            => throw new NotSupportedException();

        public object? GetService(Type serviceType, object? serviceKey = null) => null;

        public void Dispose() { }
    }

    private class RecordingHandler(string reply) : HttpMessageHandler
    {
        public readonly List<(HttpRequestMessage Request, string Body)> Requests = new();

        /// <summary>
        /// Reads the body before replying so the test can parse what the client serialized; every
        /// request gets the same reply with status 200.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add((request, await request.Content!.ReadAsStringAsync(cancellationToken)));
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(reply) };
        }
    }
}
