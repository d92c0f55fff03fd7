using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// The API server stand-in and the start program as separate processes, as a player starts them.
public sealed class GameRun : IDisposable {
	/// <summary>
	/// Both dlls are looked up next to the test assembly.
	/// </summary>
	static readonly string dir = AppContext.BaseDirectory;
	/// <summary>
	/// Filled from the server's output callback thread, so every read and write takes its lock.
	/// </summary>
	readonly List<string> serverLines = new List<string>();
	readonly List<Game> games = new List<Game>();
	Process server;
	/// <summary>
	/// Starts at 0, so the first StartServer passes "--port 0". Afterwards it holds the announced
	/// port, and a restart asks for that same port so games already started keep a valid proxy.
	/// </summary>
	public int port;
	/// <summary>
	/// A fresh name per run so tests never share saved state; nothing here creates it, WritePrefs
	/// or a game started with "--prefs" does.
	/// </summary>
	public readonly string prefs = Path.Combine(Path.GetTempPath(), "jobtests-" + Guid.NewGuid().ToString("N") + ".prefs");

	public GameRun(params string[] serverArgs) {
		StartServer(serverArgs);
	}

	public string ServerOutput { get { lock(serverLines) return string.Join("\n", serverLines); } }

	public void StartServer(params string[] args) {
		// Announcements are counted before launching so the wait below ends only on a new line.
		// After a stop and restart the count to reach is 2, not 1.
		int listening = Count("StormServer listening on");
		server = Launch("StormServer.dll", new[] { "--port", port.ToString() }.Concat(args), null, line => { lock(serverLines) serverLines.Add(line); }, null);
		if(!WaitServer("StormServer listening on", listening + 1, 15000)) throw new Exception("server did not start: " + ServerOutput);
		string last;
		lock(serverLines) last = serverLines.Last(l => l.StartsWith("StormServer listening on"));
		// The port is the text after the last colon of the newest announcement, so a line ending
		// in ":5123" gives 5123.
		port = int.Parse(last.Substring(last.LastIndexOf(':') + 1));
	}

	public void StopServer() {
		if(server == null) return;
		// Kills the whole process tree; setting server to null makes a second call, or Dispose
		// after a stop, do nothing.
		if(!server.HasExited) server.Kill(true);
		server.WaitForExit();
		server = null;
	}

	public int Count(string text) { lock(serverLines) return serverLines.Count(l => l.Contains(text)); }

	/// <summary>
	/// Counts over all server output so far, not since a mark, and returns false on timeout instead
	/// of throwing.
	/// </summary>
	public bool WaitServer(string text, int count = 1, int ms = 8000) {
		Stopwatch clock = Stopwatch.StartNew();
		while(Count(text) < count) {
			if(clock.ElapsedMilliseconds > ms) return false;
			Thread.Sleep(20);
		}
		return true;
	}

	public void WritePrefs(params string[] lines) {
		// Each line gets a trailing newline; callers pass "key\ttype\tvalue" lines, the form Prefs
		// reads back.
		File.WriteAllText(prefs, string.Join("", lines.Select(l => l + "\n")));
	}

	public string Prefs(string key) {
		if(!File.Exists(prefs)) return null;
		// The key must be followed by a tab, so one key cannot match a longer key that starts with
		// it. The third field is the value: "TutorialProgress\ti\t100" gives "100". Null when the
		// file or key is missing.
		string line = File.ReadAllLines(prefs).FirstOrDefault(l => l.StartsWith(key + "\t"));
		return line == null ? null : line.Split('\t')[2];
	}

	public Game Start(params string[] args) { return StartVia(port, args); }

	// A start whose http_proxy points at another port (e.g. one where nothing listens).
	public Game StartVia(int proxyPort, params string[] args) {
		Game g = new Game(proxyPort, args);
		// Kept so Dispose kills the game even when the test never disposes it.
		games.Add(g);
		return g;
	}

	public static int FreePort() {
		// Binding port 0 lets the OS pick a free port; the listener is stopped at once, so
		// afterwards nothing listens there and connections to it are refused.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	// The whole script at once, to the end of input; returns what the program printed.
	public string Play(string script, params string[] args) {
		// Quit closes input after the script, so the game runs to the end of input before the
		// output is returned.
		using(Game g = Start(args)) return g.Quit(script);
	}

	internal static Process Launch(string dll, IEnumerable<string> args, Dictionary<string, string> env, Action<string> onLine, Action<string> onError) {
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		};
		info.ArgumentList.Add(Path.Combine(dir, dll));
		foreach(string a in args) info.ArgumentList.Add(a);
		// Proxy variables inherited from the test environment are removed so only those given in
		// env reach the child.
		foreach(string k in new[] { "http_proxy", "HTTP_PROXY", "https_proxy", "HTTPS_PROXY", "all_proxy", "ALL_PROXY", "no_proxy", "NO_PROXY" })
			info.Environment.Remove(k);
		if(env != null) foreach(var kv in env) info.Environment[kv.Key] = kv.Value;
		Process p = new Process { StartInfo = info };
		// A null Data marks the end of the stream and is skipped; stderr lines are dropped when no
		// onError is given.
		p.OutputDataReceived += (s, e) => { if(e.Data != null) onLine(e.Data); };
		p.ErrorDataReceived += (s, e) => { if(e.Data != null && onError != null) onError(e.Data); };
		p.Start();
		// Asynchronous reading can only begin after Start; these calls start the callbacks that
		// fill the line lists.
		p.BeginOutputReadLine();
		p.BeginErrorReadLine();
		return p;
	}

	public void Dispose() {
		// Games are stopped before the server so none of them is left running against a server
		// that is gone.
		foreach(Game g in games) g.Dispose();
		StopServer();
		File.Delete(prefs);
	}
}

// One start of Example.dll: commands go in one a line, each answered by what happened, then a screen line "== Scene == ...".
public sealed class Game : IDisposable {
	readonly Process p;
	readonly List<string> lines = new List<string>();
	readonly List<string> errors = new List<string>();
	/// <summary>
	/// Shared by every Game; bounds both the wait for a screen and the wait for exit.
	/// </summary>
	public static int timeoutMs = 90000;

	public Game(int port, string[] args) {
		// no_proxy is set empty so no host is exempted from the proxy, even loopback.
		var env = new Dictionary<string, string> { { "http_proxy", "http://127.0.0.1:" + port }, { "no_proxy", "" } };
		p = GameRun.Launch("Example.dll", args, env, line => { lock(lines) lines.Add(line); }, line => { lock(errors) errors.Add(line); });
		// Construction blocks until the first screen line, so a returned Game is already showing
		// its first scene.
		WaitScreens(1);
	}

	public string Output { get { lock(lines) return string.Join("\n", lines); } }
	public string Errors { get { lock(errors) return string.Join("\n", errors); } }
	public int Mark { get { lock(lines) return lines.Count; } }
	public string Since(int mark) { lock(lines) return string.Join("\n", lines.Skip(mark)); }

	/// <summary>
	/// Screen lines are the only lines starting "== ".
	/// </summary>
	int Screens() { lock(lines) return lines.Count(l => l.StartsWith("== ")); }

	string WaitScreens(int n) {
		Stopwatch clock = Stopwatch.StartNew();
		while(Screens() < n) {
			// The count is taken again after seeing the exit, so a screen printed just before the
			// process ended is not treated as a failure.
			if(p.HasExited && Screens() < n) throw new Exception("the game ended: " + Output + "\n" + Errors);
			if(clock.ElapsedMilliseconds > timeoutMs) throw new TimeoutException("no screen: " + Output);
			Thread.Sleep(5);
		}
		lock(lines) return lines.Last(l => l.StartsWith("== "));
	}

	// Sends one command and returns the screen line printed after it.
	public string Send(string command) {
		// Screens are counted before the command is written, so the wait returns the first screen
		// printed after it.
		int n = Screens();
		p.StandardInput.WriteLine(command);
		// Flushing makes the command reach the game now rather than when the buffer fills.
		p.StandardInput.Flush();
		return WaitScreens(n + 1);
	}

	// Repeats commands ("a;b") until the text is printed (or max rounds); returns the last screen.
	public string Until(string commands, string text, int max = 50) {
		// The mark is taken once, so text printed in any round counts, including non-screen lines
		// such as "sounds: ...". The last screen is returned even if the text never appeared;
		// callers assert on it.
		int mark = Mark;
		string screen = null;
		for(int i = 0; i < max; i++) {
			foreach(string c in commands.Split(';')) screen = Send(c);
			if(Since(mark).Contains(text)) break;
		}
		return screen;
	}

	public string Quit(string script = "") {
		// An empty script still sends one empty line. Closing input is how the game learns the
		// script is over.
		foreach(string line in script.Split('\n')) p.StandardInput.WriteLine(line);
		p.StandardInput.Close();
		if(!p.WaitForExit(timeoutMs)) throw new TimeoutException("the game did not end: " + Output);
		// WaitForExit with no timeout also waits for the redirected output to be fully read, so
		// Output is complete.
		p.WaitForExit();
		return Output;
	}

	public void Dispose() {
		if(!p.HasExited) p.Kill(true);
		p.WaitForExit();
	}
}
