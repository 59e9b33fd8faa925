// Stand-in for UnityEngine.Resources: prefab paths give blank placeholder assets, textures blank, text assets the shipped files.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Any prefab path gives a cached blank placeholder, holding the MonoBehaviour named like the
	/// path's last part if one is found, where Unity gives null for a missing asset; textures are
	/// always a blank 8x8.
	/// </summary>
	public sealed class Resources
	{
		internal static Dictionary<string, GameObject> s_cache = new Dictionary<string, GameObject>();
		static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		public static Object Load(string path)
		{
			return prefab(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T).IsAssignableFrom(typeof(GameObject)))
				return (T)(Object)prefab(path);
			if (typeof(Component).IsAssignableFrom(typeof(T)))
				return prefab(path).GetComponent<T>();
			if (typeof(T).IsAssignableFrom(typeof(Texture2D)))
				return (T)(Object)new Texture2D(8, 8) { name = last(path) };
			if (typeof(T) == typeof(TextAsset))
				foreach (string ext in new[] { ".xml", ".txt", ".bytes" })
				{
					string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
					if (System.IO.File.Exists(file))
						return (T)(Object)new TextAsset { name = last(path), bytes = System.IO.File.ReadAllBytes(file) };
				}
			return null;
		}

		static string last(string path) => path.Substring(path.LastIndexOf('/') + 1);

		static GameObject prefab(string path)
		{
			if (s_cache.TryGetValue(path, out GameObject go) && go != null)
				return go;
			go = new GameObject(last(path));
			go.m_asset = true;
			go.m_placeholder = true;
			Type t = type(go.name);
			if (t != null)
				go.add(t);
			return s_cache[path] = go;
		}

		static Type type(string name)
		{
			if (s_types.TryGetValue(name, out Type found))
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
						found = t;
			}
			return s_types[name] = found;
		}
	}
}
