// Stand-in for the sign-in and platform service (not the real service): it serves only what
// AtomController calls, with the request and reply shapes that AtomController sends and reads.
// Start: dotnet run --project stubs/PlatformServer --urls http://127.0.0.1:5080
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

var users = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json"))).AsArray();
var channels = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "channels.json")));
var tokens = new ConcurrentDictionary<string, bool>();
var accounts = new ConcurrentDictionary<string, (string Username, string Password)>();

string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
bool HasToken(HttpRequest request) => tokens.ContainsKey(request.Headers["X-AccessToken"].ToString());
object Header(int code, string message) => new { code, message, response_code = code };
IResult InvalidToken() => Results.Json(new { header = Header(0, "Invalid or missing access token") });

var app = WebApplication.CreateBuilder(args).Build();

// Sign-in: multipart fields username and password; status 1 and the user's uu_id when they match.
app.MapPost("/api/login", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var user = users.FirstOrDefault(u => (string)u["username"] == form["username"] && (string)u["password"] == form["password"]);
    if (user == null)
        return Results.Json(new { status = 0, message = "Invalid username or password" });
    return Results.Json(new { status = 1, message = "Success", uu_id = (string)user["uu_id"], username = (string)user["username"], password = (string)user["password"] });
});

// Access token: takes {Key, Secret} and issues a new random token.
app.MapPost("/auth/v1/accessToken", async (HttpRequest request) =>
{
    var credentials = await JsonNode.ParseAsync(request.Body);
    if (string.IsNullOrEmpty((string)credentials?["Key"]))
        return Results.Json(new { header = Header(0, "Key is required") });
    var token = NewSecret();
    tokens[token] = true;
    return Results.Json(new { header = Header(1, "Success"), body = new { accessToken = token, expiry = 3600 } });
});

// VPN account: created on first request for a uuid, found on the next ones.
app.MapPost("/vam/v1/generate", async (HttpRequest request) =>
{
    if (!HasToken(request))
        return InvalidToken();
    var uuid = (string)(await JsonNode.ParseAsync(request.Body))?["uuid"];
    if (string.IsNullOrEmpty(uuid))
        return Results.Json(new { header = Header(0, "uuid is required") });
    var account = accounts.GetOrAdd(uuid, id => ("vpn_" + id, NewSecret()));
    return Results.Json(new { header = Header(1, "Success"), body = new { vpnUsername = account.Username, vpnPassword = account.Password } });
});

// Streaming channels from channels.json.
app.MapGet("/inventory/v1/getAllChannels", (HttpRequest request) =>
    HasToken(request) ? Results.Json(new { header = Header(1, "Success"), body = new { channels } }) : InvalidToken());

app.Run();
