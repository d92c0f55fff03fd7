// Stand-in for the game's API server: login, change events and the asset-bundle loader's files, on 127.0.0.1 only.
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

int port = 8419;
string constantsPath = Path.Combine(AppContext.BaseDirectory, "AppConstants.json");
string notice = null, fail = null, bundleVersion = "1";
for (int i = 0; i < args.Length; i++) {
	string next = i + 1 < args.Length ? args[i + 1] : null;
	switch (args[i]) {
		case "--port": port = int.Parse(next); i++; break;
		case "--constants": constantsPath = next; i++; break;
		case "--notice": notice = next; i++; break;
		case "--fail": fail = next; i++; break;
		case "--bundle-version": bundleVersion = int.Parse(next).ToString(); i++; break;
		default:
			Console.Error.WriteLine("usage: StormServer [--port N] [--constants FILE] [--notice TEXT] [--fail maintenance|banned] [--bundle-version N]");
			return 2;
	}
}
if (fail != null && fail != "maintenance" && fail != "banned") {
	Console.Error.WriteLine("--fail takes maintenance or banned");
	return 2;
}
if (!File.Exists(constantsPath)) {
	Console.Error.WriteLine("constants file not found: " + constantsPath);
	return 2;
}

int lastChangeEventId = 0;
object gate = new object();

var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0] });
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
var app = builder.Build();

// One catch-all handler: requests that come through the proxy setting carry an absolute-form target
// (http://host/path), which Kestrel turns into the plain path, so only the path is looked at.
app.Run(async ctx => {
	var req = ctx.Request;
	string path = req.Path.Value ?? "/";
	if (req.Method == "POST" && path.EndsWith("/api.php")) {
		var form = await req.ReadFormAsync();
		string method = req.Query["method"];
		string p = form["p"];
		string answer;
		lock (gate) {
			answer = method switch {
				"login" => Login(p),
				"applyChanges" => ApplyChanges(p),
				_ => Unknown(method)
			};
		}
		ctx.Response.ContentType = "application/json";
		await ctx.Response.WriteAsync(answer);
	} else if (req.Method == "POST" && path.EndsWith("/test")) {
		var form = await req.ReadFormAsync();
		string text = string.Join("&", form.Select(f => f.Key + "=" + f.Value));
		Log("test: " + text);
		await ctx.Response.WriteAsync(text);
	} else if (req.Method == "GET" && path.EndsWith("version.txt")) {
		Log("bundle version: " + path + " -> " + bundleVersion);
		await ctx.Response.WriteAsync(bundleVersion);
	} else if (req.Method == "GET" && path.EndsWith(".unity3d")) {
		// The body is one short ASCII text line, not the binary layout of a real Unity asset
		// bundle file, so any real bundle loading of these bytes gets no usable assets.
		byte[] bytes = System.Text.Encoding.ASCII.GetBytes("UnityFS stand-in bundle " + bundleVersion + "\n");
		Log("bundle: " + path + " (" + bytes.Length + " bytes)");
		ctx.Response.ContentType = "application/octet-stream";
		await ctx.Response.Body.WriteAsync(bytes);
	} else {
		Log("not found: " + req.Method + " " + path);
		ctx.Response.StatusCode = 404;
	}
});

await app.StartAsync();
string url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
Log("StormServer listening on " + url.Replace("localhost", "127.0.0.1"));
await app.WaitForShutdownAsync();
return 0;

string Login(string p) {
	Log("login: " + p);
	if (fail != null) {
		string text = notice ?? (fail == "banned" ? "This account has been banned." : "The game is down for maintenance. Please come back later.");
		var failed = new JsonObject {
			["callResult"] = new JsonObject { ["success"] = false, ["serverErrorCode"] = fail },
			["gameData"] = new JsonObject { ["mandatoryNotices"] = Notices(text) }
		};
		Log("login failed: " + fail);
		return failed.ToJsonString();
	}
	var gameData = new JsonObject {
		["changeEventVersion"] = lastChangeEventId,
		["session"] = new JsonObject { ["token"] = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant() },
		["appConstants"] = JsonNode.Parse(File.ReadAllText(constantsPath))
	};
	if (notice != null) gameData["mandatoryNotices"] = Notices(notice);
	return new JsonObject { ["callResult"] = new JsonObject { ["success"] = true }, ["gameData"] = gameData }.ToJsonString();
}

string ApplyChanges(string p) {
	// p = {"piggyBackedInfo":"<url-escaped {"changeEvents":"csv;csv"}>"}; each csv is id,time,type,args...
	JsonNode info;
	try {
		string escaped = (string)JsonNode.Parse(p)["piggyBackedInfo"];
		info = JsonNode.Parse(WebUtility.UrlDecode(escaped));
	} catch (Exception e) {
		Log("applyChanges: bad piggyBackedInfo: " + e.Message);
		return "{\"callResult\":{\"success\":false,\"serverErrorCode\":\"badParams\"}}";
	}
	string events = (string)info?["changeEvents"] ?? "";
	foreach (string csv in events.Split(';', StringSplitOptions.RemoveEmptyEntries)) {
		string[] f = csv.Split(',');
		if (f.Length < 3 || !int.TryParse(f[0], out int id)) { Log("change event skipped (bad): " + csv); continue; }
		if (id <= lastChangeEventId) { Log("change event " + id + " skipped (already applied)"); continue; }
		Log("change event " + id + ": " + f[2] + " " + string.Join(",", f.Skip(3)));
		lastChangeEventId = id;
	}
	return "{\"callResult\":{\"success\":true}}";
}

string Unknown(string method) {
	Log("unknown method: " + method);
	return "{\"callResult\":{\"success\":false,\"serverErrorCode\":\"unknownMethod\"}}";
}

JsonArray Notices(string text) => new JsonArray(new JsonObject { ["text"] = text, ["hasButton"] = true });

void Log(string line) {
	Console.Out.WriteLine(line);
	Console.Out.Flush();
}
