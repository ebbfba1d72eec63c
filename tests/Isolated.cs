// Runs a test body in a new process of this test assembly: the game keeps its singletons in
// statics (and finds its types by reflection over the loaded assemblies), so each test that starts
// the game gets a fresh program, as a new run would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

internal static class Isolated
{
	/// <summary>
	/// Calls the static method <paramref name="method"/> of <paramref name="type"/> in a new process
	/// whose saves go to <paramref name="dataDir"/> (a fresh folder when null; pass the same folder
	/// to two runs to restart the game on the first run's saves).
	/// </summary>
	public static void Run(Type type, string method, string dataDir = null)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet");
		start.ArgumentList.Add("exec");
		start.ArgumentList.Add(typeof(Isolated).Assembly.Location);
		start.ArgumentList.Add(type.FullName);
		start.ArgumentList.Add(method);
		start.Environment["GAME_DATA_DIR"] = dataDir ?? NewDataDir();
		start.RedirectStandardOutput = true;
		start.RedirectStandardError = true;
		using (Process process = Process.Start(start))
		{
			System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
			string error = process.StandardError.ReadToEnd();
			process.WaitForExit();
			if (process.ExitCode != 0)
			{
				throw new Xunit.Sdk.XunitException(error + "\n--- output of the run ---\n" + output.Result);
			}
		}
	}

	/// <summary>The entry point of the child process: runs one body, prints what it threw.</summary>
	public static int Main(string[] args)
	{
		MethodInfo body = Type.GetType(args[0]).GetMethod(args[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		try
		{
			body.Invoke(null, null);
			return 0;
		}
		catch (TargetInvocationException e)
		{
			Console.Error.WriteLine(e.InnerException);
			return 1;
		}
	}

	/// <summary>Starts the game as the Player does and plays the script; fails on what the game threw.</summary>
	public static string Play(int frames, string script, TargetPlatform platform, float dt)
	{
		StringWriter output = new StringWriter();
		List<Exception> errors = Player.Run(frames, script, platform, dt, output);
		string run = output.ToString();
		Xunit.Assert.True(errors.Count == 0, run);
		return run;
	}

	/// <summary>A fresh folder for the saves of one run.</summary>
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}
}
