// Stand-in for the Unity engine: the player loop. It keeps the scene's objects, sends the messages
// found by name, runs coroutines, destroys at the end of the frame and loads scenes. The start
// program and the tests drive it through the public members of Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		public const float FixedStep = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static int pendingLevel = -1;
		static float fixedTime;

		/// <summary>The folder that holds Resources/, Scenes/ and ProjectSettings.json.</summary>
		public static string DataPath = AppContext.BaseDirectory;
		/// <summary>The assembly that holds the game's scripts, loaded by name when a prefab names a script.</summary>
		public static string ScriptAssembly = "Game";
		/// <summary>Where Debug lines go as they come; null keeps them only in Log.</summary>
		public static TextWriter LogWriter = Console.Out;
		public static readonly List<string> Log = new List<string>();
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }

		/// <summary>Every live object of the scene, in the order they were made.</summary>
		public static GameObject[] AllObjects() { return objects.ToArray(); }

		/// <summary>Destroys every object and loaded asset and puts the engine's state back to its start.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			Resources.Unload();
			pendingLevel = -1;
			fixedTime = 0;
			FrameCount = 0;
			QuitRequested = false;
			Log.Clear();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			QualitySettings.Reset();
			Physics.Reset();
			GUI.labels.Clear();
			AudioListener.volume = 1;
			Profiler.enabled = false;
			Profiler.enableBinaryLog = false;
			Profiler.logFile = "";
			Application.loadedLevel = 0;
		}

		public static void LoadScene(int level)
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && g.transform_.parent_ is null && !g.keepOnLoad) toDestroy.Add(g);
			}
			DestroyPending();
			Application.loadedLevel = level;
			string file = Path.Combine(DataPath, "Scenes", level + ".json");
			// The roots that were not kept are already destroyed by the time a missing file is
			// found, unlike Unity, which logs the error and leaves the current scene as it was.
			if (!File.Exists(file))
			{
				Debug.LogError("Scene " + level + " couldn't be loaded: no " + file);
				return;
			}
			foreach (GameObject root in Assets.LoadScene(file)) Bring(root);
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.awoken && b.go.ActiveInHierarchy) Send(b, "OnLevelWasLoaded", level);
			}
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++) Frame();
		}

		public static void RunSeconds(float seconds) { RunFrames((int)Math.Round(seconds / FrameTime)); }

		/// <summary>One frame: Start, fixed steps, Update, coroutines, OnGUI, end of frame, destruction, scene load, audio.</summary>
		public static void Frame()
		{
			FrameCount++;
			// The frame time passed here is always the constant FrameTime, so time moves only as
			// frames are run, unlike Unity, where the frame time is measured from real time.
			Time.BeginFrame(FrameTime);
			RunStarts();
			fixedTime += Time.deltaTime;
			while (fixedTime >= FixedStep - 1e-6f)
			{
				fixedTime -= FixedStep;
				SendAll("FixedUpdate");
				Physics.Step(FixedStep);
			}
			// No LateUpdate is sent anywhere in this stub, unlike Unity, which calls LateUpdate on
			// behaviours after the Update pass and the coroutines of the frame.
			SendAll("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.yieldedFrame >= FrameCount || c.waitingFor is WaitForEndOfFrame || c.waitingFor is Coroutine) continue;
				if (c.waitingFor is WaitForSeconds && Time.time < c.resumeAt) continue;
				Resume(c);
			}
			GUI.labels.Clear();
			SendAll("OnGUI");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.waitingFor is WaitForEndOfFrame) Resume(c);
			}
			DestroyPending();
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadScene(level);
			}
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.ActiveInHierarchy) continue;
				foreach (AudioSource a in g.GetComponents<AudioSource>()) a.Advance(FrameTime);
			}
			Input.EndFrame();
		}

		/// <summary>Sends a message such as OnApplicationFocus to every active behaviour.</summary>
		public static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.awoken && b.go.ActiveInHierarchy) Send(b, message, args);
			}
		}

		internal static void RequestLevel(int level) { pendingLevel = level; }

		static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (b.started || !b.awoken || b.destroyed || !b.Enabled || !b.go.ActiveInHierarchy) continue;
					b.started = true;
					any = true;
					Send(b, "Start");
				}
				if (!any) return;
			}
		}

		/// <summary>Newest behaviour first: a manager made later (input) sees a frame's buttons before an older one (menus).</summary>
		static void SendAll(string message)
		{
			MonoBehaviour[] all = behaviours.ToArray();
			Array.Reverse(all);
			foreach (MonoBehaviour b in all)
			{
				if (b.started && !b.destroyed && b.Enabled && b.go.ActiveInHierarchy) Send(b, message);
			}
		}

		#region Messages

		static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> found;
			if (!messages.TryGetValue(type, out found)) messages[type] = found = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (found.TryGetValue(name, out m)) return m;
			for (Type t = type; m is null && t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
				}
			}
			return found[name] = m;
		}

		internal static void Send(Component c, string message, params object[] args)
		{
			MethodInfo m = FindMessage(c.GetType(), message);
			if (m is null) return;
			object[] pass = m.GetParameters().Length == 0 ? null : args;
			try
			{
				m.Invoke(c, pass);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			string where = "";
			foreach (string frame in (e.StackTrace ?? "").Split('\n'))
			{
				where = frame.Trim();
				if (!where.StartsWith("at UnityEngine.")) break;
			}
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
		}

		#endregion

		#region Objects and components

		internal static void Register(GameObject g)
		{
			objects.Add(g);
			foreach (Component c in g.components)
			{
				if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			}
		}

		internal static List<GameObject> Hierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject> { root };
			for (int i = 0; i < all.Count; i++)
			{
				foreach (Transform t in all[i].transform_.children) all.Add(t.go);
			}
			return all;
		}

		internal static Component CreateComponent(GameObject g, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.components.Add(c);
			Assets.ApplyDefaults(c);
			return c;
		}

		internal static void AddRequired(GameObject g, Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (g.GetComponent(r.m_Type0) is null) AddComponent(g, r.m_Type0, !g.isAsset);
			}
		}

		internal static Component AddComponent(GameObject g, Type type, bool live)
		{
			AddRequired(g, type);
			Component c = CreateComponent(g, type);
			if (!live) return c;
			if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			if (g.ActiveInHierarchy) Awaken(c);
			return c;
		}

		static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			if (c is MonoBehaviour)
			{
				Send(c, "Awake");
				if (((MonoBehaviour)c).Enabled && !c.destroyed) Send(c, "OnEnable");
			}
			else
			{
				c.OnEngineAwake();
			}
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (nowActive)
				{
					if (!c.awoken) Awaken(c);
					else if (b is not null && b.Enabled) Send(b, "OnEnable");
				}
				else if (b is not null)
				{
					if (b.awoken && b.Enabled) Send(b, "OnDisable");
					StopCoroutines(b);
				}
			}
		}

		/// <summary>Takes a hierarchy built outside the scene into it: it is registered and woken.</summary>
		internal static void Bring(GameObject root)
		{
			List<GameObject> all = Hierarchy(root);
			foreach (GameObject g in all)
			{
				g.isAsset = false;
				Register(g);
			}
			foreach (GameObject g in all)
			{
				if (!g.ActiveInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) Awaken(c);
			}
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).go : original as GameObject;
			if (source is null) throw new ArgumentException("Only game objects and components can be instantiated here.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = Assets.Clone(source, map);
			clone.m_Name = source.m_Name + "(Clone)";
			Transform t = clone.transform_;
			t.localPosition_ = position ?? source.transform_.WorldPosition;
			t.localRotation_ = rotation ?? source.transform_.WorldRotation;
			// The clone takes the source's lossy (world) scale here, unlike Unity, which gives the
			// clone the original's localScale.
			t.localScale_ = source.transform_.LossyScale;
			Bring(clone);
			return map[original];
		}

		internal static void Destroy(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is GameObject || o is Component)
			{
				if (!toDestroy.Contains(o)) toDestroy.Add(o);
			}
			else
			{
				o.destroyed = true;
			}
		}

		static void DestroyPending()
		{
			while (toDestroy.Count > 0)
			{
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				List<Component> dying = new List<Component>();
				List<GameObject> dyingObjects = new List<GameObject>();
				foreach (Object o in batch)
				{
					if (o.destroyed) continue;
					GameObject g = o as GameObject;
					if (g is null)
					{
						dying.Add((Component)o);
						continue;
					}
					foreach (GameObject h in Hierarchy(g))
					{
						dyingObjects.Add(h);
						dying.AddRange(h.components);
					}
				}
				foreach (Component c in dying)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b is not null && b.awoken && !b.destroyed) Send(b, "OnDestroy");
				}
				foreach (Component c in dying)
				{
					MarkDestroyed(c);
					c.go.components.Remove(c);
				}
				foreach (GameObject g in dyingObjects)
				{
					if (g.destroyed) continue;
					MarkDestroyed(g);
					if (g.transform_.parent_ is not null && !g.transform_.parent_.destroyed) g.transform_.SetParentRaw(null);
				}
			}
		}

		static void MarkDestroyed(Object o)
		{
			o.destroyed = true;
			GameObject g = o as GameObject;
			if (g is not null)
			{
				objects.Remove(g);
				foreach (Component c in g.components) MarkDestroyed(c);
				return;
			}
			MonoBehaviour b = o as MonoBehaviour;
			if (b is not null)
			{
				behaviours.Remove(b);
				StopCoroutines(b);
			}
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = FindMessage(owner.GetType(), methodName);
			// A name that matches no method leaves m null and throws here, unlike Unity, which
			// logs that the coroutine couldn't be started and goes on.
			IEnumerator routine = (IEnumerator)m.Invoke(owner, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine(owner, routine, methodName);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
		{
			if (!owner.go.ActiveInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.go.m_Name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more)
			{
				Finish(c);
				return;
			}
			object yielded = c.routine.Current;
			c.yieldedFrame = FrameCount;
			Coroutine inner = yielded as Coroutine;
			c.waitingFor = inner is not null && inner.done ? null : yielded;
			WaitForSeconds wait = yielded as WaitForSeconds;
			if (wait is not null) c.resumeAt = Time.time + wait.seconds;
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			foreach (Coroutine waiting in coroutines.ToArray())
			{
				if (waiting.waitingFor == c) Resume(waiting);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName = null)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!ReferenceEquals(c.owner, owner) || (methodName is not null && c.methodName != methodName)) continue;
				c.done = true;
				coroutines.Remove(c);
			}
		}

		#endregion
	}
}
