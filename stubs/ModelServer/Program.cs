// Stand-in model server for Tordaria: no model can be had here, so this small app answers as an
// Ollama server (POST /api/chat) and as an OpenAI-compatible server (POST /v1/chat/completions).
// Its reply is computed from the request: it repeats the last user message and names the model
// and the sampling options it received.
using System.Text.Json;
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);

static string LastUserText(JsonNode request)
{
    var last = request["messages"]!.AsArray().Last(m => (string?)m!["role"] == "user")!["content"]!;
    return last is JsonArray parts
        ? string.Concat(parts.Select(p => (string?)p!["text"]))
        : (string)last!;
}

static string Reply(JsonNode request, IEnumerable<string> options)
    => $"You said: {LastUserText(request)} | model: {request["model"]} | options: {string.Join(", ", options)}";

// A real Ollama server runs the model and streams the reply in many chunks. Here the reply only
// echoes the request and arrives as one chunk followed by the done line.
app.MapPost("/api/chat", async (HttpContext context) =>
{
    var request = (await JsonNode.ParseAsync(context.Request.Body))!;
    var options = (request["options"]?.AsObject() ?? new JsonObject()).Select(o => $"{o.Key}={o.Value?.ToJsonString()}").ToList();
    if (request["think"] is { } think)
        options.Add($"think={think.ToJsonString()}");
    var model = (string?)request["model"];
    var created = DateTime.UtcNow.ToString("O");
    var message = new JsonObject { ["role"] = "assistant", ["content"] = Reply(request, options) };
    var done = new JsonObject { ["model"] = model, ["created_at"] = created, ["done"] = true, ["done_reason"] = "stop" };
    if ((bool?)request["stream"] == false)
    {
        done["message"] = message;
        return Results.Text(done.ToJsonString(), "application/json");
    }
    done["message"] = new JsonObject { ["role"] = "assistant", ["content"] = "" };
    var chunk = new JsonObject { ["model"] = model, ["created_at"] = created, ["message"] = message, ["done"] = false };
    return Results.Text(chunk.ToJsonString() + "\n" + done.ToJsonString() + "\n", "application/x-ndjson");
});

app.MapPost("/v1/chat/completions", async (HttpContext context) =>
{
    var request = (await JsonNode.ParseAsync(context.Request.Body))!;
    // Only temperature and top_p are echoed back; other request fields are ignored, and the id is
    // fixed.
    var options = new[] { "temperature", "top_p" }.Where(k => request[k] is not null).Select(k => $"{k}={request[k]!.ToJsonString()}");
    var content = Reply(request, options);
    var created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    JsonObject Completion(string kind, JsonObject choice) => new()
    {
        ["id"] = "chatcmpl-stand-in", ["object"] = kind, ["created"] = created, ["model"] = (string?)request["model"],
        ["choices"] = new JsonArray(choice)
    };
    if ((bool?)request["stream"] != true)
    {
        var completion = Completion("chat.completion", new JsonObject
        {
            ["index"] = 0, ["finish_reason"] = "stop",
            ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = content }
        });
        return Results.Text(completion.ToJsonString(), "application/json");
    }
    var first = Completion("chat.completion.chunk", new JsonObject
    {
        ["index"] = 0, ["finish_reason"] = null,
        ["delta"] = new JsonObject { ["role"] = "assistant", ["content"] = content }
    });
    var last = Completion("chat.completion.chunk", new JsonObject { ["index"] = 0, ["finish_reason"] = "stop", ["delta"] = new JsonObject() });
    return Results.Text($"data: {first.ToJsonString()}\n\ndata: {last.ToJsonString()}\n\ndata: [DONE]\n\n", "text/event-stream");
});

app.Run();
