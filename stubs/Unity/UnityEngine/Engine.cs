// Stand-in for the Unity engine's own player loop: frames, messages, coroutines, level loads (not a Unity type).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Each frame call runs posted actions, then Start and Update on active, enabled behaviours,
	/// then coroutine steps, OnGUI, queued destroys and any level load. It sends no FixedUpdate or
	/// LateUpdate, and it sends OnGUI once a frame, where Unity sends it once per GUI event.
	/// </summary>
	public static class Engine
	{
		public static Action<string> levelBuilder;
		public static bool quit;

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Object> s_destroyLater = new List<Object>();
		internal static HashSet<KeyCode> s_keysNow = new HashSet<KeyCode>();
		internal static string s_level;
		static HashSet<KeyCode> s_keysNext = new HashSet<KeyCode>();
		static ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		public static string setting(string name)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? null : v;
		}

		public static string rewriteUrl(string url)
		{
			string server = setting("LG_SERVER");
			if (server == null)
				return null;
			server = server.TrimEnd('/');
			int i = url.IndexOf("://");
			if (i < 0)
				return server + (url.StartsWith("/") ? url : "/" + url);
			string rest = url.Substring(i + 3);
			int j = rest.IndexOfAny(new[] { '/', '?', '#' });
			return server + (j < 0 ? "" : rest.Substring(j));
		}

		public static void post(Action a)
		{
			s_posted.Enqueue(a);
		}

		public static void keyDown(KeyCode key)
		{
			s_keysNext.Add(key);
		}

		public static GameObject[] roots()
		{
			return s_objects.FindAll(go => go.transform.parent == null && !go.isAsset).ToArray();
		}

		public static void frame(float deltaTime)
		{
			Time.advance(deltaTime);
			Coroutine[] running = s_coroutines.ToArray(); // one started in this frame resumes in the next, as in Unity
			s_keysNow = s_keysNext;
			s_keysNext = new HashSet<KeyCode>();
			// The count is taken first, so actions posted while these run wait for the next frame.
			for (int n = s_posted.Count; n > 0 && s_posted.TryDequeue(out Action a); n--)
				run(a);
			List<MonoBehaviour> list = behaviours();
			foreach (MonoBehaviour b in list)
				if (!b.m_started && b.isActiveAndEnabled)
				{
					b.m_started = true;
					send(b, "Start");
				}
			foreach (MonoBehaviour b in list)
				if (b.m_started && b.isActiveAndEnabled)
					send(b, "Update");
			foreach (Coroutine c in running)
				c.step();
			s_coroutines.RemoveAll(c => c.m_done);
			foreach (MonoBehaviour b in behaviours())
				if (b.isActiveAndEnabled)
					send(b, "OnGUI");
			// Repeats while OnDestroy handlers queue more objects to destroy.
			while (s_destroyLater.Count > 0)
			{
				Object[] all = s_destroyLater.ToArray();
				s_destroyLater.Clear();
				foreach (Object o in all)
					destroyNow(o);
			}
			s_keysNow.Clear();
			if (s_level != null)
			{
				string level = s_level;
				s_level = null;
				foreach (GameObject go in roots())
					if (!go.m_dontDestroy)
						destroyNow(go);
				Time.timeSinceLevelLoad = 0;
				if (levelBuilder != null)
					run(() => levelBuilder(level));
			}
		}

		public static void pause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours())
				send(b, "OnApplicationPause", paused);
		}

		public static void reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				destroyNow(go);
			s_objects.Clear();
			s_coroutines.Clear();
			s_destroyLater.Clear();
			s_posted = new ConcurrentQueue<Action>();
			s_keysNext.Clear();
			s_keysNow.Clear();
			s_level = null;
			quit = false;
			Resources.s_cache.Clear();
			Time.reset();
		}

		static List<MonoBehaviour> behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in roots())
				collect(go, list);
			return list;
		}

		static void collect(GameObject go, List<MonoBehaviour> list)
		{
			if (!go.activeSelf)
				return;
			foreach (Component c in go.m_components)
				if (c is MonoBehaviour b)
					list.Add(b);
			foreach (Transform t in go.transform.m_children.ToArray())
				collect(t.gameObject, list);
		}

		internal static void run(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void send(Component c, string name, params object[] args)
		{
			Type type = c.GetType();
			if (!s_methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == args.Length)
							m = mi;
				s_methods[(type, name)] = m;
			}
			if (m == null)
				return;
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void awake(GameObject go)
		{
			if (!go.live)
				return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour b)
					awake(b);
			foreach (Transform t in go.transform.m_children.ToArray())
				awake(t.gameObject);
		}

		internal static void awake(MonoBehaviour b)
		{
			if (b.m_awoken || !b.gameObject.live)
				return;
			b.m_awoken = true;
			send(b, "Awake");
		}

		internal static void destroyNow(Object o)
		{
			if (o == null)
				return;
			if (o is GameObject go)
			{
				foreach (Transform t in go.transform.m_children.ToArray())
					destroyNow(t.gameObject);
				foreach (Component c in go.m_components.ToArray())
					if (!(c is Transform))
						destroyNow(c);
				go.transform.detach();
				go.transform.m_destroyed = true;
				s_objects.Remove(go);
			}
			else if (o is Component c)
			{
				if (c is Transform)
					return;
				if (c is MonoBehaviour b && b.m_awoken)
					send(b, "OnDestroy");
				c.gameObject.m_components.Remove(c);
			}
			o.m_destroyed = true;
		}
	}
}
