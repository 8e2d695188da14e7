// The start program: it plays the part of the Unity player for the stand-in engine. It loads scene 0,
// runs frames at 60 a second of game time, takes input commands from standard input and prints what
// the screen shows and the log.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

static class Program
{
	/// <summary>Frames run after each input command, so that the game can take it in and answer.</summary>
	const int SettleFrames = 6;

	const string Usage = "commands: press NAME | hold NAME | release NAME | axis NAME VALUE | click X Y | key | "
		+ "focus off | focus on | wait SECONDS | frames N | show | quit";

	static int Main(string[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				Application.persistentDataPath = args[++i];
			}
			else
			{
				Console.Error.WriteLine("usage: Player [--data FOLDER] < commands");
				return 2;
			}
		}

		Engine.LoadScene(0);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			try
			{
				if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) Console.WriteLine("unknown command '" + line + "'; " + Usage);
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("bad command '" + line + "': " + e.Message);
			}
		}
		if (Engine.QuitRequested) Console.WriteLine("the game quit");
		return 0;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static bool Run(string[] w)
	{
		switch (w[0] + (w.Length > 1 && w[0] == "focus" ? " " + w[1] : ""))
		{
			case "press": Input.PressButton(w[1]); break;
			case "hold": Input.HoldButton(w[1]); break;
			case "release": Input.ReleaseButton(w[1]); break;
			case "axis": Input.SetAxis(w[1], Number(w[2])); break;
			case "click": Input.Click(Number(w[1]), Number(w[2])); break;
			case "key": Input.PressAnyKey(); break;
			case "focus off": Engine.SendToAll("OnApplicationFocus", false); break;
			case "focus on": Engine.SendToAll("OnApplicationFocus", true); break;
			case "wait": Engine.RunSeconds(Number(w[1])); return true;
			case "frames": Engine.RunFrames(int.Parse(w[1])); return true;
			case "show": Show(); return true;
			case "quit": Application.Quit(); return true;
			default: return false;
		}
		Engine.RunFrames(SettleFrames);
		return true;
	}

	/// <summary>The screen's settings and the last frame's GUI labels, then each active object with a text, a renderer, a camera or a sound.</summary>
	static void Show()
	{
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "-- scene {0}, frame {1}, game time {2:0.00} s",
			Application.loadedLevel, Engine.FrameCount, Time.time));
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "screen {0} x {1} fullscreen {2}, anti-aliasing {3}, texture limit {4}",
			Screen.width, Screen.height, Screen.fullScreen ? "on" : "off", QualitySettings.antiAliasing, QualitySettings.masterTextureLimit));
		foreach (string label in GUI.LastFrameLabels)
		{
			if (!string.IsNullOrEmpty(label)) Console.WriteLine("label \"" + label.Replace("\n", "\\n") + "\"");
		}
		GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
		Camera view = uiCamera != null ? uiCamera.GetComponent<Camera>() : Camera.main;
		foreach (GameObject g in Engine.AllObjects())
		{
			if (!g.activeInHierarchy) continue;
			TextMesh text = g.GetComponent<TextMesh>();
			Renderer renderer = g.GetComponent<Renderer>();
			Camera camera = g.GetComponent<Camera>();
			AudioSource sound = g.GetComponent<AudioSource>();
			if (sound != null && sound.clip == null) sound = null;
			if (text == null && renderer == null && camera == null && sound == null) continue;
			Transform parent = g.transform.parent;
			StringBuilder s = new StringBuilder(parent != null ? parent.name + "/" + g.name : g.name);
			Vector3 p = g.transform.position;
			if (view != null && camera == null)
			{
				Vector3 screen = view.WorldToScreenPoint(p);
				s.AppendFormat(CultureInfo.InvariantCulture, " at ({0:0}, {1:0})", screen.x, screen.y);
			}
			s.AppendFormat(CultureInfo.InvariantCulture, " world ({0:0.00}, {1:0.00}, {2:0.00})", p.x, p.y, p.z);
			Vector3 scale = g.transform.localScale;
			if (scale != Vector3.one) s.AppendFormat(CultureInfo.InvariantCulture, " scale ({0:0.00}, {1:0.00}, {2:0.00})", scale.x, scale.y, scale.z);
			if (text != null) s.Append(" text \"" + text.text.Replace("\n", "\\n") + "\"");
			if (renderer != null)
			{
				Material m = renderer.sharedMaterial;
				s.Append(" material " + (m != null ? m.name : "none") + (renderer.enabled ? "" : " (hidden)"));
				if (m != null && m.HasProperty("_Alpha")) s.AppendFormat(CultureInfo.InvariantCulture, " alpha {0:0.00}", m.GetFloat("_Alpha"));
			}
			if (camera != null) s.Append(" camera rect " + camera.rect + " path " + camera.renderingPath + (camera.enabled ? "" : " (off)"));
			if (sound != null)
			{
				s.AppendFormat(CultureInfo.InvariantCulture, " sound {0} {1} volume {2:0.00}", sound.clip.name,
					sound.isPlaying ? "playing" : "stopped", sound.volume * AudioListener.volume);
			}
			Console.WriteLine(s.ToString());
		}
	}
}
