// The host that does the Unity player's part: loads a scene, runs frames and passes a person's typed input on.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// The first argument names the scene to load, with MatchScene when none is given; after that
	/// each line of standard input runs as one command until input ends.
	/// </summary>
	public static int Main(string[] args)
	{
		RegisterScenes();
		Engine.LoadScene(args.Length > 0 ? args[0] : "MatchScene");
		// The load applies at the end of the first frame; Start and the first Update come in the second, as in Unity.
		Engine.Frames(2);
		string line;
		while ((line = Console.ReadLine()) != null) {
			Run(line.Trim());
		}
		return 0;
	}

	/// <summary>
	/// Every static class of this assembly named after a scene, with a public static Build(), is that scene's builder.
	/// </summary>
	public static void RegisterScenes()
	{
		// A type is registered only when its name ends in "Scene" and it has a public static Build
		// without parameters; the type's name becomes the scene name, for example MenuScene.
		foreach (Type t in typeof(Program).Assembly.GetTypes()) {
			MethodInfo build = t.GetMethod("Build", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes);
			if (t.Name.EndsWith("Scene") && build != null) {
				Engine.RegisterScene(t.Name, () => build.Invoke(null, null));
			}
		}
	}

	/// <summary>
	/// InvariantCulture makes "1.5" parse the same under any system locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Run(string line)
	{
		// Empty entries are dropped, so repeated spaces are harmless; blank lines and lines
		// starting with # do nothing.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0]) {
		case "frames": Engine.Frames(int.Parse(w[1])); return;
		case "screen": PrintScreen(); return;
		case "tap":
			// The optional third word is a 1-based position among visible buttons with that
			// filename: "tap x.png 2" skips the first match and taps the second.
			int n = w.Length > 2 ? int.Parse(w[2]) : 1;
			UIButton button = UIButton.Visible().Where(b => b.filename == w[1]).Skip(n - 1).FirstOrDefault();
			if (button == null) { Console.WriteLine("no visible button " + w[1]); return; }
			button.Tap();
			break;
		case "click":
			GameObject clicked = Engine.FindAny(w[1]);
			if (clicked == null || !clicked.activeInHierarchy) { Console.WriteLine("no active object " + w[1]); return; }
			clicked.SendMessage("OnClick");
			break;
		// Unlike click, push also finds objects that are inactive.
		case "push":
			GameObject pushed = Engine.FindAny(w[1]);
			if (pushed == null) { Console.WriteLine("no object " + w[1]); return; }
			NavigationManager.instance.Push(pushed, true);
			break;
		// Press and move both set the mouse held down at the given point; release lifts it at the
		// last position.
		case "press": Input.SetMouse(new Vector3(F(w[1]), F(w[2]), 0), true); break;
		case "move": Input.SetMouse(new Vector3(F(w[1]), F(w[2]), 0), true); break;
		case "release": Input.SetMouse(Input.mousePosition, false); break;
		case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
		default: Console.WriteLine("unknown command " + w[0]); return;
		}
		// Only the commands that break out of the switch run a frame here; frames, screen, failed
		// lookups and unknown commands return before it.
		Engine.Frame();
	}

	static void PrintScreen()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		foreach (UITextInstance text in UITextInstance.Visible()) Console.WriteLine("text: " + text.text);
		foreach (UIButton button in UIButton.Visible()) Console.WriteLine("button: " + button.filename);
		foreach (GameObject go in Engine.SceneObjects.Where(o => o.activeInHierarchy)) {
			// These are the active objects with a component that has a public, parameterless
			// OnClick, the names that click can use.
			if (go.GetComponents<MonoBehaviour>().Any(c => c.GetType().GetMethod("OnClick", Type.EmptyTypes) != null)) Console.WriteLine("click: " + go.name);
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && !string.IsNullOrEmpty(label.text)) Console.WriteLine("label: " + go.name + " = " + label.text);
			BallBase ball = go.GetComponent<BallBase>();
			if (ball != null) {
				Vector3 p = go.transform.position;
				// The jack is printed as "Jack" instead of its object name, with coordinates to
				// two decimals.
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "ball: {0} tag={1} ({2:0.00}, {3:0.00}, {4:0.00})",
					ball.isJack ? "Jack" : go.name, ball.PlayerTag, p.x, p.y, p.z));
			}
		}
	}
}
