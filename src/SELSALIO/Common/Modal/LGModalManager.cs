/*
 * Creates modal panels from prefabs as children of the UI root's "Modal" object and keeps them in
 * a list, so they can be closed by type. A single wait overlay is tracked apart from that list.
 * modalShow adds a panel's LGVObject, modalHide destroys matching panels newest first,
 * modalHideAll clears both the list and the overlay, and isModal asks whether any panel of a type
 * is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Common.Modal
{
    public class LGModalManager : LGObjectUpdate
    {
        protected List<LGVObject> m_modals;
        protected GameObject m_wait;

        public LGModalManager() : base()
        {
            m_uniqueName = "modal manager";
            m_modals = new List<LGVObject>();
            m_wait = null;
        }

        protected GameObject load(string prefab)
        {
            GameObject panel = LGApplication.root().ui().transform.Find("Modal").gameObject;
            // The prefab name is mapped to a resource path by LGApplication.getPathToPrefab and
            // instantiated with NGUITools.AddChild.
            return NGUITools.AddChild(panel, Resources.Load(LGApplication.getPathToPrefab(prefab)) as GameObject);
        }

        public void modalWaitShow()
        {
            modalWaitShow("wait.Waiting");
        }

        public void modalWaitShow(string textKey)
        {
            // The overlay is created once and reused, so repeated calls only change its label.
            if (m_wait == null)
                m_wait = load("LGVModalWait");
            m_wait.GetComponentInChildren<UILabel>().text = localizable(textKey, "Please wait...");
        }

        public void modalWaitHide()
        {
            modalWaitHide(true);
        }

        public void modalWaitHide(bool animated)
        {
            if (m_wait != null)
                UnityEngine.Object.Destroy(m_wait);
            // m_wait is reset even when no overlay existed, so a second call finds null and does
            // nothing.
            m_wait = null;
        }

        public LGVObject modalShow(string prefab, bool animated)
        {
            // A prefab without an LGVObject component adds a null entry; modalHide clears such
            // entries.
            LGVObject modal = load(prefab).GetComponent<LGVObject>();
            m_modals.Add(modal);
            return modal;
        }

        public void modalHide(Type t, bool animated)
        {
            // The list is walked backwards so RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                // Null entries, including panels Unity has already destroyed, are not skipped:
                // they drop out on every modalHide call, whatever t is.
                if (m_modals[i] != null && !t.IsInstanceOfType(m_modals[i]))
                    continue;
                if (m_modals[i] != null)
                    UnityEngine.Object.Destroy(m_modals[i].gameObject);
                m_modals.RemoveAt(i);
            }
        }

        public void modalHideAll()
        {
            // Every entry is an LGVObject, so this removes all panels.
            modalHide(typeof(LGVObject), true);
            modalWaitHide(true);
        }

        public bool isModal(Type t)
        {
            // Null and destroyed entries never count as a match.
            foreach (LGVObject modal in m_modals)
                if (modal != null && t.IsInstanceOfType(modal))
                    return true;
            return false;
        }
    }
}
