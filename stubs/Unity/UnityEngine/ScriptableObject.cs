// Stand-in for UnityEngine.ScriptableObject.
using System;

namespace UnityEngine
{
	/// <summary>
	/// CreateInstance only runs the constructor; Unity also calls Awake and OnEnable.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
	}
}
