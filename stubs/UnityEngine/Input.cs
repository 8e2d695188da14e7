// Stand-in for the Unity engine: a device stand-in for input. The start program and tests set the
// virtual axes, buttons, keys and mouse; a press is down for one frame and up the next.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly string[] Axes = { "Horizontal", "Vertical", "ShootHorizontal", "ShootVertical", "MenuScroll" };
		static readonly string[] Buttons = { "MenuUp", "MenuDown", "MenuEnter", "Quit", "StopShoot" };
		const string AnyKeyName = "AnyKey", MouseName = "mouse";

		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly HashSet<string> releaseAfterFrame = new HashSet<string>();

		public static Vector3 mousePosition { get; set; }

		static string Checked(string name, string[] names, string kind)
		{
			if (Array.IndexOf(names, name) < 0) throw new ArgumentException(kind + " " + name + " is not setup.");
			return name;
		}

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(Checked(axisName, Axes, "Input Axis"), out v) ? v : 0;
		}

		public static bool GetButton(string buttonName) { return held.Contains(Checked(buttonName, Buttons, "Input Button")); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(Checked(buttonName, Buttons, "Input Button")); }
		public static bool GetMouseButton(int button) { return held.Contains(MouseName + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(MouseName + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(MouseName + button); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }

		#region Set from outside

		public static void SetAxis(string name, float value) { axes[Checked(name, Axes, "Input Axis")] = value; }

		/// <summary>Down for the next frame only, then up.</summary>
		public static void PressButton(string name) { Hold(Checked(name, Buttons, "Input Button")); releaseAfterFrame.Add(name); }
		public static void HoldButton(string name) { Hold(Checked(name, Buttons, "Input Button")); }
		public static void ReleaseButton(string name)
		{
			if (held.Remove(Checked(name, Buttons, "Input Button"))) up.Add(name);
		}

		/// <summary>Some key that is not one of the game's buttons, pressed for one frame.</summary>
		public static void PressAnyKey() { Hold(AnyKeyName); releaseAfterFrame.Add(AnyKeyName); }

		/// <summary>Mouse button 0 goes down at the point for one frame and comes up the next.</summary>
		public static void Click(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0);
			Hold(MouseName + 0);
			releaseAfterFrame.Add(MouseName + 0);
		}

		static void Hold(string name)
		{
			if (held.Add(name)) down.Add(name);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (string name in releaseAfterFrame)
			{
				if (held.Remove(name)) up.Add(name);
			}
			releaseAfterFrame.Clear();
		}

		internal static void Reset()
		{
			axes.Clear();
			held.Clear();
			down.Clear();
			up.Clear();
			releaseAfterFrame.Clear();
			mousePosition = Vector3.zero;
		}

		#endregion
	}
}
