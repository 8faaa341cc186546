using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The Player host (Player.dll, next to this test assembly) as its own process with its own GAME_DATA_DIR:
	/// <c>using var p = PlayerSession.Start("TopScene"); string s = p.Run("show");</c>
	/// </summary>
	public sealed class PlayerSession : IDisposable
	{
		readonly Process process;
		readonly BlockingCollection<string> lines = new BlockingCollection<string>();
		readonly StringBuilder errors = new StringBuilder();
		int outDone, logDone;   // commands ended on stdout, and on stderr (so the log holds all their lines)

		/// <summary>The folder of this run's PlayerPrefs and files (give it to a second Start to test a second launch).</summary>
		public string DataDir { get; }
		/// <summary>What the Player printed while loading its first scene.</summary>
		public string StartOutput { get; }
		/// <summary>The engine's log (stderr) so far.</summary>
		public string Log { get { lock (errors) return errors.ToString(); } }

		PlayerSession(string scene, string dataDir, IDictionary<string, string> env, int timeoutSeconds)
		{
			DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			var psi = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				StandardOutputEncoding = Encoding.UTF8,
				StandardErrorEncoding = Encoding.UTF8,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
			if (!string.IsNullOrEmpty(scene)) psi.ArgumentList.Add(scene);
			psi.Environment["GAME_DATA_DIR"] = DataDir;
			psi.Environment.Remove("API_SERVER");   // each Player starts its own server stand-in (RunInProcess sets it here)
			if (env != null) foreach (var kv in env) psi.Environment[kv.Key] = kv.Value;
			process = new Process { StartInfo = psi };
			process.OutputDataReceived += (s, e) => { if (e.Data == null) lines.CompleteAdding(); else lines.Add(e.Data); };
			process.ErrorDataReceived += (s, e) => { if (e.Data == "#done") System.Threading.Interlocked.Increment(ref logDone); else if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
			process.Start();
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			StartOutput = ReadToDone(timeoutSeconds);
		}

		public static PlayerSession Start(string scene = null, string dataDir = null, IDictionary<string, string> env = null, int timeoutSeconds = 120)
		{
			return new PlayerSession(scene, dataDir, env, timeoutSeconds);
		}

		/// <summary>The policy popup's agreement the start walks by default: both boxes checked, then agree.</summary>
		public static readonly string[] AgreeCalls =
		{
			"call PolicyAgreePopup.OnPolicyCheckButton", "call PolicyAgreePopup.OnPrivacyPolicyCheckButton", "call PolicyAgreePopup.OnAgreeButton",
		};

		/// <summary>StartHome's walk with the default agreement as commands, for a RunInProcess run.</summary>
		public static readonly string[] HomeCalls =
			new[] { "wait" }.Concat(AgreeCalls).Concat(new[] { "wait", "call TopSceneController.OnTapBackground", "wait" }).ToArray();

		/// <summary>TopScene on the given data folder (a new one when none), its start calls waited out.</summary>
		public static PlayerSession StartTopScene(string dataDir = null, IDictionary<string, string> env = null)
		{
			var p = Start("TopScene", dataDir, env);
			p.Run("wait");
			return p;
		}

		/// <summary>TopScene on a new data folder, registered, the policy agreed by the given commands (AgreeCalls when none).</summary>
		public static PlayerSession StartAgreed(IDictionary<string, string> env = null, params string[] agree)
		{
			var p = StartTopScene(env: env);
			p.Do(agree == null || agree.Length == 0 ? AgreeCalls : agree);
			p.Run("wait");
			return p;
		}

		/// <summary>A new user's first start: agree to the policy, tap the top screen, reach HomeScene.</summary>
		public static PlayerSession StartHome(IDictionary<string, string> env = null, params string[] agree)
		{
			var p = StartAgreed(env, agree);
			p.Do("call TopSceneController.OnTapBackground", "wait");
			Assert.Equal("HomeScene", p.Run("scene").Trim());
			return p;
		}

		/// <summary>A data folder made once by the given start (e.g. registration done); each test then starts on its own copy (StartOnCopy).</summary>
		public static Lazy<string> DataDirOnce(Func<PlayerSession> start)
		{
			return new Lazy<string>(() =>
			{
				using var p = start();
				return p.DataDir;
			});
		}

		/// <summary>The Player on a new data folder holding a copy of the files of the given one.</summary>
		public static PlayerSession StartOnCopy(string scene, string dataDir)
		{
			string dir = Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			foreach (var f in Directory.GetFiles(dataDir)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
			return Start(scene, dir);
		}

		/// <summary>Runs the commands in turn and returns what the Player printed for the last one.</summary>
		public string Do(params string[] commands)
		{
			string s = "";
			foreach (var c in commands) s = Run(c);
			return s;
		}

		/// <summary>Sends one command and returns what the Player printed for it (up to its "#done" line).</summary>
		public string Run(string command, int timeoutSeconds = 90)
		{
			process.StandardInput.WriteLine(command);
			process.StandardInput.Flush();
			return ReadToDone(timeoutSeconds);
		}

		string ReadToDone(int timeoutSeconds)
		{
			var sb = new StringBuilder();
			var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
			while (true)
			{
				var left = until - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !lines.TryTake(out var line, left))
				{
					if (lines.IsCompleted) throw new InvalidOperationException("The Player ended.\n" + sb + "\n--- log ---\n" + Log);
					throw new TimeoutException("No #done from the Player within " + timeoutSeconds + " s.\n" + sb + "\n--- log ---\n" + Log);
				}
				if (line == "#done")
				{
					outDone++;
					while (System.Threading.Volatile.Read(ref logDone) < outDone && DateTime.UtcNow < until) System.Threading.Thread.Sleep(1);
					return sb.ToString();
				}
				sb.AppendLine(line);
			}
		}

		static readonly object inProcess = new object();

		/// <summary>Runs the Player (Player.Program.Main) in this process on the given commands (a "quit" ends them) and
		/// returns its stdout followed by its stderr, for a test that must set a stand-in's switch in this process.</summary>
		public static string RunInProcess(string[] args, params string[] commands)
		{
			lock (inProcess)
			{
				TextReader oldIn = Console.In; TextWriter oldOut = Console.Out, oldErr = Console.Error;
				var output = new StringWriter();
				var log = new StringWriter();
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N")));
				try
				{
					Console.SetIn(new StringReader(string.Join("\n", commands) + "\nquit\n"));
					Console.SetOut(TextWriter.Synchronized(output));
					Console.SetError(TextWriter.Synchronized(log));
					Player.Program.Main(args);
				}
				finally { Console.SetIn(oldIn); Console.SetOut(oldOut); Console.SetError(oldErr); }
				return output + "\n--- log ---\n" + log;
			}
		}

		public void Dispose()
		{
			try
			{
				if (!process.HasExited)
				{
					process.StandardInput.WriteLine("quit");
					process.StandardInput.Flush();
					if (!process.WaitForExit(5000)) process.Kill(true);
				}
			}
			catch (Exception) { }
			process.Dispose();
		}
	}
}
