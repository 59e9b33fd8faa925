// Stand-in for UnityEngine.MonoBehaviour: script base; Engine sends its messages and runs its coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			c.step();
			if (!c.m_done)
				Engine.s_coroutines.Add(c);
			return c;
		}
	}
}
