/*
 * A state machine over a library of named stable states, each needing a set number of steps, and
 * unstable groups that list stable states and name a passing state. The current configuration is a
 * list of active states plus the groups that still contain every one of them. startState and
 * goToState replace the list with one state, addState joins a state that some remaining group
 * allows, and doStepForState advances a state. When exactly one group is left, its members are
 * exactly the active states and all have finished, updateMetaStable clears them and moves the
 * machine to the group's passing state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Reflection;

using SELSALIO.Common;

namespace SELSALIO.Common
{
    /// <summary>
    /// Counts steps up to m_desiredNumberOfSteps and carries an optional callback. The machine
    /// argument is not stored.
    /// </summary>
    public class LGStableState : LGObject
    {
        public string m_name;
        private LGCallback m_action;

        public int m_step;
        public int m_desiredNumberOfSteps;

        public LGStableState (string name, LGCallback action, int steps, LGStateMachine machine)
        {
            m_name = name;
            m_action = action;

            m_step = 0;
            m_desiredNumberOfSteps = steps;
        }

        public void clear ()
        {
            m_step = 0;
        }

        /// <summary>
        /// Example: with 3 desired steps, doStep succeeds three times and then returns false. With
        /// 0 steps the state counts as finished from the start.
        /// </summary>
        public bool isOver ()
        {
            if (m_step >= m_desiredNumberOfSteps)
            {
                return true;
            }

            return false;
        }

        public bool doStep ()
        {
            if (isOver())
            {
                return false;
            }

            m_step++;
            
            return true;
        }

        /// <summary>
        /// The callback runs only while the step count is at most 1, that is, on the first entry.
        /// Later calls return false. When there is no callback the result is true. p is passed only
        /// when it is non-null.
        /// </summary>
        public bool doAction (object p)
        {
            if (m_step > 1)
            {
                return false;
            }

            if (m_action != null)
            {
                if (p != null)
                {
                    return m_action.execute (p);
                }
                else
                {
                    return m_action.execute ();
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A group of stable states. Once all of them are active and finished, the machine moves to
    /// m_passing.
    /// </summary>
    public class LGUnstableState : LGObject
    {
        public List<LGStableState> m_states;
        public LGStableState m_passing;

        public LGUnstableState (List<LGStableState> states, LGStableState passing, LGStateMachine machine)
        {
            // The given list is stored as is, so later changes to it change the group.
            m_states = states;
            m_passing = passing;
        }
    }

    public class LGStateMachine : LGObject
    {
        private string m_name;
        private Dictionary<string, LGStableState> m_stableStates;
        /// <summary>
        /// Every group ever added. m_currentUnstableStates is rebuilt from this list.
        /// </summary>
        private List<LGUnstableState> m_unstableStates;

        /// <summary>
        /// The groups that contain every active state. A count of zero turns off group checks in
        /// addState and doStepForState.
        /// </summary>
        private List<LGUnstableState> m_currentUnstableStates;
        /// <summary>
        /// Entry 0 is the state that was entered by startState, goToState or a passing transition.
        /// checkState compares only that entry.
        /// </summary>
        private List<LGStableState> m_currentStates;

        public LGStateMachine (string name)
        {
            m_name = name;
            m_stableStates = new Dictionary<string, LGStableState> ();
            m_unstableStates = new List<LGUnstableState>();
            m_currentUnstableStates = new List<LGUnstableState>();
            m_currentStates = new List<LGStableState> ();
        }

        private void print ()
        {
            List<string> states = new List<string> ();
            foreach (LGStableState st in m_currentStates)
            {
                string str = string.Empty;
                if (st.m_desiredNumberOfSteps > 1)
                {
                    // Multi-step states are shown with their progress, so the log reads like
                    // "a;b:1/3".
                    str = st.m_name + ":" + st.m_step + "/" + st.m_desiredNumberOfSteps;
                }
                else
                {
                    str = st.m_name;
                }
                states.Add (str);
            }

            string result = string.Join (";", states.ToArray());

            logMsg (MethodBase.GetCurrentMethod().Name + " " + m_name + " = " + result);
        }

        public void clear ()
        {
            m_stableStates.Clear ();
            m_unstableStates.Clear ();

            m_currentUnstableStates.Clear ();
            m_currentStates.Clear ();
        }

        public LGStableState addStableStateToLibrary (string name)
        {
            return addStableStateToLibrary (name, null, 1);
        }

        public LGStableState addStableStateToLibrary (string name, int steps)
        {
            return addStableStateToLibrary (name, null, steps);
        }

        public LGStableState addStableStateToLibrary (string name, LGCallback action)
        {
            return addStableStateToLibrary (name, action, 1);
        }

        /// <summary>
        /// A name that already exists returns the existing state, and the new action and step count
        /// are ignored.
        /// </summary>
        public LGStableState addStableStateToLibrary (string name, LGCallback action, int steps)
        {
            LGStableState state = null;
            if (m_stableStates.TryGetValue (name, out state))
            {
                return state;
            }

            state = new LGStableState (name, action, steps, this);
            m_stableStates [name] = state;

            return state;
        }

        public LGUnstableState addUnstableStateToLibrary (List<LGStableState> states, LGStableState passing)
        {
            LGUnstableState state = new LGUnstableState (states, passing, this);
            m_unstableStates.Add (state);

            return state;
        }

        /// <summary>
        /// The library and groups are kept. Until startState runs, every method that needs active
        /// states returns false.
        /// </summary>
        public void restartMachine ()
        {
            foreach (LGStableState st in m_stableStates.Values)
            {
                st.clear ();
            }

            m_currentUnstableStates.Clear ();
            m_currentStates.Clear ();
        }

        /// <summary>
        /// Unlike goToState, this works with no active states, does not reset the steps of states
        /// active before, and runs no callback.
        /// </summary>
        public bool startState (string name)
        {
            LGStableState state = null;

            if (!m_stableStates.TryGetValue (name, out state))
            {
                return false;
            }

            initByStateObject (state);
            
            state.doStep ();

            return true;
        }

        private void initByStateObject (LGStableState s)
        {
            m_currentStates.Clear ();
            m_currentStates.Add (s);

            // Starts from a copy of all groups and keeps only those that contain the entered
            // state.
            m_currentUnstableStates = new List<LGUnstableState> (m_unstableStates);
            updateUnstableStatesContainStableState (s);
        }

        private void updateUnstableStatesContainStableState (LGStableState s)
        {
            for (int i = 0; i < m_currentUnstableStates.Count; i++)
            {
                LGUnstableState unstableState = m_currentUnstableStates[i];

                if (!unstableState.m_states.Contains (s))
                {
                    // Stepping the index back after RemoveAt keeps the loop on the element that
                    // moved into this slot.
                    m_currentUnstableStates.RemoveAt (i);
                    i--;
                }
            }
        }

        /// <summary>
        /// A group survives only if it contains every state in the list. With an empty list, every
        /// group survives.
        /// </summary>
        private void updateUnstableStatesContainStableStates (List<LGStableState> states)
        {
            for (int i = 0; i < m_currentUnstableStates.Count; i++)
            {
                LGUnstableState state = m_currentUnstableStates [i];

                foreach (LGStableState ss in states)
                {
                    if (!state.m_states.Contains (ss))
                    {
                        m_currentUnstableStates.RemoveAt (i);
                        i--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Example: a group {A,B} with passing state P and active [A,B]. If both are finished,
        /// their steps are cleared and the machine becomes [P] with P at step 1. If B still has
        /// steps left, B is returned and nothing changes.
        /// </summary>
        private LGStableState updateMetaStable (LGStableState s)
        {
            // Only called when at least one group remains, so index 0 exists whenever the count is
            // not above 1.
            if (m_currentUnstableStates.Count > 1)
            {
                return s;
            }

            LGUnstableState state = m_currentUnstableStates [0];

            // The count check together with the containment loop means the active list and the
            // group's members match one for one.
            if (m_currentStates.Count != state.m_states.Count)
            {
                return s;
            }

            foreach (LGStableState t in m_currentStates)
            {
                if (!state.m_states.Contains (t))
                {
                    return s;
                }
            }

            for (int i = 0; i < m_currentStates.Count; i++)
            {
                LGStableState t = m_currentStates [i];
                if (!t.isOver())
                {
                    // Returns the first active state that is still unfinished, so the caller's
                    // doAction goes to that state.
                    return t;
                }
            }
            
            foreach (LGStableState t in m_currentStates)
            {
                t.clear ();
            }

            initByStateObject (state.m_passing);

            state.m_passing.doStep ();

            return state.m_passing;
        }

        private LGStableState doGoToState (string name, object p)
        {
            if (m_currentStates.Count == 0)
            {
                return null;
            }

            LGStableState state = null;

            if (!m_stableStates.TryGetValue (name, out state))
            {
                return null;
            }

            // Only the states that were active get their steps reset. A target that was not active
            // keeps its earlier count before doStep.
            foreach (LGStableState t in m_currentStates)
            {
                t.clear ();
            }

            initByStateObject (state);

            state.doStep ();

            return state;
        }

        public bool goToState (string name, object p)
        {
            LGStableState state = doGoToState (name, p);
            if (state == null)
            {
                return false;
            }

            // The callback's result is ignored, so goToState returns true even if the action
            // fails.
            state.doAction (p);

            return true;
        }

        public bool goToStateWithoutAction (string name, object p)
        {
            LGStableState state = doGoToState (name, p);
            if (state == null)
            {
                return false;
            }

            return true;
        }

        public bool goToState (string name)
        {
            return goToState (name, null);
        }

        public bool goToStateWithoutAction (string name)
        {
            return goToStateWithoutAction (name, null);
        }

        private LGStableState doAddState (string name, object p)
        {
            if (m_currentStates.Count == 0)
            {
                return null;
            }

            LGStableState state = null;
            if (!m_stableStates.TryGetValue (name, out state))
            {
                return null;
            }

            // A state that is unknown or finished is refused, and so is one that no remaining
            // group contains. If no groups remain, any unfinished state can be added.
            if (state.isOver ())
            {
                return null;
            }

            // Checked before the groups are narrowed, so a join that empties the group list is
            // still followed by the passing check.
            bool needMC = (m_currentUnstableStates.Count > 0) ? true : false;

            if (needMC && !m_currentUnstableStates.Exists (u => u.m_states.Contains (state)))
            {
                return null;
            }

            m_currentStates.Add (state);

            updateUnstableStatesContainStableState (state);

            state.doStep();

            if (needMC)
            {
                // May return the passing state, in which case addState runs the passing state's
                // callback instead of the added one's.
                state = updateMetaStable (state);
            }

            return state;
        }

        public bool addState (string name, object p)
        {
            LGStableState state = doAddState (name, p);

            if (state == null)
            {
                return false;
            }

            state.doAction (p);

            return true;
        }

        public bool addStateWithoutAction (string name, object p)
        {
            LGStableState state = doAddState (name, p);

            if (state == null)
            {
                return false;
            }

            return true;
        }

        public bool addState (string name)
        {
            return addState (name, null);
        }

        public bool addStateWithoutAction (string name)
        {
            return addStateWithoutAction (name, null);
        }

        public bool delState (string name, object p)
        {
            if (m_currentStates.Count == 0)
            {
                return false;
            }

            LGStableState state = null;
            if (!m_stableStates.TryGetValue (name, out state))
            {
                return false;
            }
            
            // Only an active state that has finished its steps can be removed. Its count is reset
            // and the groups are rebuilt against the states that remain.
            if (!state.isOver ())
            {
                return false;
            }

            if (!m_currentStates.Contains (state))
            {
                return false;
            }
            
            state.clear ();

            m_currentStates.Remove (state);

            m_currentUnstableStates = new List<LGUnstableState>(m_unstableStates);
            updateUnstableStatesContainStableStates (m_currentStates);
            
            return true;
        }

        public bool delState (string name)
        {
            return delState (name, null);
        }

        public bool doStepForState (string name, object p)
        {
            if (m_currentStates.Count == 0)
            {
                return false;
            }

            // The state is looked up in the library only; it does not have to be active.
            LGStableState state = null;
            if (!m_stableStates.TryGetValue (name, out state))
            {
                return false;
            }

            if (state.isOver())
            {
                return false;
            }

            state.doStep ();

            // A step that does not finish the state returns true without running any callback.
            if (!state.isOver ())
            {
                return true;
            }

            bool canMC = (m_currentUnstableStates.Count > 0) ? true : false;
            if (!canMC)
            {
                return true;
            }

            state = updateMetaStable (state);

            // Runs the callback of whatever updateMetaStable returned: the passing state, the
            // first unfinished active state or this one. doAction skips it if that state is past
            // its first step.
            state.doAction(p);

            return true;
        }

        public bool doStepForState (string name)
        {
            return doStepForState (name, null);
        }

        public bool checkState (string name)
        {
            if (m_currentStates.Count == 0)
            {
                return false;
            }

            LGStableState state = null;
            if (!m_stableStates.TryGetValue (name, out state))
            {
                return false;
            }

            // True only for the first active state, whereas findState accepts any active state.
            if (m_currentStates [0] != state)
            {
                return false;
            }

            return true;
        }

        public bool findState (string name)
        {
            if (m_currentStates.Count == 0)
            {
                return false;
            }

            LGStableState state = null;

            if (!m_stableStates.TryGetValue(name, out state))
            {
                return false;
            }

            if (!m_currentStates.Contains (state))
            {
                return false;
            }

            return true;
        }
    }
}
