using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>Runs the host as a person would: its own process, typed lines on standard input.</summary>
public static class HostRun
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "bocce-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string scene, string script, string dataDir = null, IDictionary<string, string> env = null)
	{
		var info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		info.ArgumentList.Add(scene);
		info.Environment["BOCCE_DATA"] = dataDir ?? NewDataDir();
		if (env != null) foreach (var pair in env) info.Environment[pair.Key] = pair.Value;
		using (Process p = Process.Start(info)) {
			var output = p.StandardOutput.ReadToEndAsync();
			var errors = p.StandardError.ReadToEndAsync();
			p.StandardInput.Write(script.Replace(";", "\n") + "\n");
			p.StandardInput.Close();
			if (!p.WaitForExit(300000)) { p.Kill(true); throw new TimeoutException(scene + ": " + output.Result); }
			return output.Result + errors.Result;
		}
	}
}

/// <summary>In-process start for rule tests: a clean engine, a new data folder and no game singletons left over.</summary>
public static class World
{
	public static void Fresh()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("BOCCE_DATA", HostRun.NewDataDir());
		ResetStatics();
		Program.RegisterScenes();
	}

	/// <summary>Nulls every static field that holds a game singleton (or the match parameters, or the scene a match returns to), keeping the data folder.</summary>
	public static void ResetStatics()
	{
		Type[] game = typeof(MatchController).Assembly.GetTypes();
		var types = new List<Type>(game.Where(t => !t.IsGenericTypeDefinition));
		foreach (Type g in game.Where(t => t.IsGenericTypeDefinition && t.GetGenericArguments().Length == 1))
			foreach (Type arg in game.Concat(typeof(MonoBehaviour).Assembly.GetTypes()).Where(t => !t.IsGenericTypeDefinition)) {
				try { types.Add(g.MakeGenericType(arg)); } catch (ArgumentException) { }
			}
		foreach (Type t in types)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsLiteral || f.IsInitOnly || f.FieldType.IsValueType) continue;
				if (f.FieldType.IsAssignableFrom(t) || t.IsAssignableFrom(f.FieldType) || f.Name.ToLower().Contains("instance") || f.Name == "parameters" || f.Name == "mainScene")
					f.SetValue(null, null);
			}
	}
}
