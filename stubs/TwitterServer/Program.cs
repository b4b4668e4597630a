// Stand-in for Twitter's status-update service, for runs and tests on this machine: an HTTP server on
// 127.0.0.1 that checks each POST's OAuth 1.0a HMAC-SHA1 signature against one app's and one account's keys,
// answers 401 to a wrong one, and else keeps the status, prints it and answers 200 with it as JSON.
// Usage: TwitterServer PORT CONSUMER_KEY CONSUMER_SECRET TOKEN TOKEN_SECRET (PORT 0 takes a free port).
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

int port = int.Parse(args[0]);
if (port == 0)
{
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    port = ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
}
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"listening on http://127.0.0.1:{port}/");

var statuses = new List<string>();
while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    var form = Pairs(new StreamReader(request.InputStream).ReadToEnd().Split('&'));
    string authorization = request.Headers["Authorization"] ?? "";
    var oauth = Pairs(authorization.StartsWith("OAuth ") ? authorization.Substring(6).Split(',') : []);
    string Oauth(string key) => oauth.FirstOrDefault(p => p.Key == key).Value;

    var signed = form.Concat(oauth.Where(p => p.Key != "oauth_signature")).Select(p => (Key: Uri.EscapeDataString(p.Key), Value: Uri.EscapeDataString(p.Value)));
    string parameters = string.Join("&", signed.OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal).Select(p => $"{p.Key}={p.Value}"));
    string signatureBase = $"{request.HttpMethod}&{Uri.EscapeDataString(request.Url.GetLeftPart(UriPartial.Path))}&{Uri.EscapeDataString(parameters)}";
    byte[] key = Encoding.ASCII.GetBytes($"{Uri.EscapeDataString(args[2])}&{Uri.EscapeDataString(args[4])}");
    string signature = Convert.ToBase64String(HMACSHA1.HashData(key, Encoding.ASCII.GetBytes(signatureBase)));
    string status = form.FirstOrDefault(p => p.Key == "status").Value;

    string reply;
    if (request.HttpMethod == "POST" && status != null && Oauth("oauth_consumer_key") == args[1] && Oauth("oauth_token") == args[3] && Oauth("oauth_signature") == signature)
    {
        statuses.Add(status);
        Console.WriteLine($"status {statuses.Count}: {status}");
        reply = JsonSerializer.Serialize(new { id = statuses.Count, text = status });
    }
    else
    {
        context.Response.StatusCode = 401;
        reply = "{\"errors\":[{\"code\":32,\"message\":\"Could not authenticate you.\"}]}";
    }
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
    context.Response.Close();
}

// "name=value" pairs, form-decoded, with the quotes of a header's values taken off.
static List<KeyValuePair<string, string>> Pairs(string[] parts)
{
    return parts.Where(p => p.Contains('=')).Select(p => p.Trim().Split('=', 2))
        .Select(p => KeyValuePair.Create(WebUtility.UrlDecode(p[0]), WebUtility.UrlDecode(p[1].Trim('"')))).ToList();
}
