// Stand-in for Stan's Assets' SA_Singleton<T>: one T per program, made on first use and kept across levels.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T s_instance;

	public static T instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<T>();
			}
			return s_instance;
		}
	}

	public static T Instance
	{
		get { return instance; }
	}
}
