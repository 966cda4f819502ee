using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Starts the game as the example does, in its own process, with the commands given on standard
/// input, and returns what it printed.
/// </summary>
public static class Boot {
	/// <summary>An address on this machine where nothing answers: the game stays offline.</summary>
	public const string NO_TIME_SERVER = "http://127.0.0.1:9/";

	public static string NewSaveFolder() {
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string saveFolder, string commands, string timeServer = NO_TIME_SERVER, string platform = null) {
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "Example.dll") {
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = saveFolder;
		info.Environment["SERVER_TIME_URL"] = timeServer;
		info.Environment["UNITY_PLATFORM"] = platform ?? string.Empty;
		using (Process p = Process.Start(info)) {
			p.StandardInput.Write(commands.Replace(";", "\n") + "\n");
			p.StandardInput.Close();
			string err = null;
			p.ErrorDataReceived += (s, e) => { if (e.Data != null) err += e.Data + "\n"; };
			p.BeginErrorReadLine();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			if (p.ExitCode != 0) throw new Exception("the game failed:\n" + output + err);
			return output;
		}
	}
}

/// <summary>The time server stand-in, started on a free port of this machine for one test.</summary>
public sealed class TimeServer : IDisposable {
	private readonly Process process;
	public readonly string Url;

	public TimeServer() {
		int port = FreePort();
		Url = "http://127.0.0.1:" + port + "/";
		process = Process.Start(new ProcessStartInfo("dotnet", "TimeServer.dll " + port) {
			WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true,
		});
		process.StandardOutput.ReadLine();
	}

	public static int FreePort() {
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public void Dispose() {
		process.Kill();
		process.Dispose();
	}
}

/// <summary>A game with only its clock and save data, for the rules that rest on them.</summary>
public static class BareGame {
	public static Game At(DateTime now) {
		Game game = (Game)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Game));
		game.timeKeeper = new TimeKeeper(game);
		game.server = new Server(game);
		game.server.time = now;
		game.saveDataManager = (SaveDataManager)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SaveDataManager));
		game.saveDataManager.saveData = new SaveDataManager.SaveData(game);
		return game;
	}
}
