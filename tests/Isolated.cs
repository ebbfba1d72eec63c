// Runs a test body in a fresh copy of the game's assemblies: the game keeps its singletons in
// statics, so each test that starts the game gets its own, as a new run of the program would.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

internal static class Isolated
{
	/// <summary>Calls the static method <paramref name="method"/> of <paramref name="type"/> in a new load context.</summary>
	public static void Run(Type type, string method)
	{
		GameContext context = new GameContext();
		Assembly tests = context.LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
		MethodInfo body = tests.GetType(type.FullName).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		try
		{
			body.Invoke(null, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	/// <summary>A fresh folder for the saves of one run.</summary>
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	private sealed class GameContext : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			// xunit stays shared so that its assertion exceptions reach the runner as they are.
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			if (name.Name.StartsWith("xunit") || !File.Exists(path))
			{
				return null;
			}
			return LoadFromAssemblyPath(path);
		}
	}
}
