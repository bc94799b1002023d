// HTTP stand-ins for two outside servers, on http://127.0.0.1:5071 (SERVICES_STANDIN_URL to change it):
// - the maker's patch subscription service (update server, /CoreAPI/Patch/...): it refuses as a licence
//   server does. GetHighrisePatchStatus answers IsSuccess true with Data "3" (subscription expired);
//   every other call answers IsSuccess false with "Subscription expired". Patch downloads (/Patches/...) are not found.
// - an SMS gateway (/sms/send): appends each message (to, text) to an outbox file (SMS_OUTBOX, default
//   /tmp/highrise-sms-outbox.txt) and answers a line containing "MessageSent".
var app = WebApplication.Create(args);
string outbox = Environment.GetEnvironmentVariable("SMS_OUTBOX") ?? Path.Combine(Path.GetTempPath(), "highrise-sms-outbox.txt");
object outboxLock = new object();

app.MapPost("/CoreAPI/Patch/{action}", (string action) => action == "GetHighrisePatchStatus"
    ? Results.Json(new { IsSuccess = true, ClientMessage = "Subscription expired", Data = "3" })
    : Results.Json(new { IsSuccess = false, ClientMessage = "Subscription expired", Data = "" }));

app.MapMethods("/sms/send", new[] { "GET", "POST" }, (string to, string text) =>
{
    if (string.IsNullOrWhiteSpace(to)) return Results.Text("Error: no recipient\n");
    lock (outboxLock)
        File.AppendAllText(outbox, $"{to}\t{text?.Replace('\n', ' ')}\n");
    return Results.Text($"MessageSent to {to}\n");
});

app.Run(Environment.GetEnvironmentVariable("SERVICES_STANDIN_URL") ?? "http://127.0.0.1:5071");
