// Stand-in for the Unity engine: the application, the log and game time.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataFolder;

		public static int loadedLevel { get; internal set; }
		public static bool isEditor { get { return false; } }

		/// <summary>A setting: the start program's option or a test points it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataFolder is null)
					dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "split-field-shooter");
				Directory.CreateDirectory(dataFolder);
				return dataFolder;
			}
			set { dataFolder = value; }
		}

		/// <summary>Loads the scene at the end of the frame.</summary>
		public static void LoadLevel(int index) { Engine.RequestLevel(index); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string line = kind + (message is null ? "Null" : message.ToString());
			Engine.Log.Add(line);
			if (Engine.LogWriter is not null) Engine.LogWriter.WriteLine(line);
		}

		public static void Log(object message) { Write("log: ", message); }
		public static void LogWarning(object message) { Write("warning: ", message); }
		public static void LogError(object message) { Write("error: ", message); }
	}

	public static class Time
	{
		static float timeScale_ = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale
		{
			get { return timeScale_; }
			set { timeScale_ = Math.Max(0, value); }
		}

		internal static void BeginFrame(float frameTime)
		{
			deltaTime = frameTime * timeScale_;
			time += deltaTime;
		}

		internal static void Reset()
		{
			timeScale_ = 1;
			deltaTime = 0;
			time = 0;
		}
	}
}
