// Stand-in for UnityEngine.Coroutine: steps an IEnumerator once a frame; waits on a WWW or another Coroutine.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal bool m_done;
		readonly MonoBehaviour m_owner;
		readonly IEnumerator m_routine;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}

		internal void step()
		{
			if (m_done)
				return;
			if (m_owner == null || !m_owner.gameObject.live)
			{
				m_done = true;
				return;
			}
			object wait = m_routine.Current;
			if (wait is WWW w && !w.isDone || wait is Coroutine c && !c.m_done)
				return;
			try { m_done = !m_routine.MoveNext(); }
			catch (Exception e)
			{
				m_done = true;
				Debug.LogException(e);
			}
		}
	}
}
