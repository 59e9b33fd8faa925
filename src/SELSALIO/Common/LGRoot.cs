/*
 * A MonoBehaviour under an NGUI UIRoot that sizes the virtual screen from the device's aspect
 * ratio and physical size, then creates LGApplication and drives its update from Unity's frame
 * loop. Each frame it also eases the current camera so that a selected input is not hidden by the
 * on-screen keyboard. It slides the "Common" panel up while a picker modal is open. It passes app
 * pause and resume on to LGApplication as sleep and wake.
 */
using UnityEngine;

namespace SELSALIO.Common
{
    public class LGRoot : MonoBehaviour
    {
        /// <summary>
        /// Default virtual size. It is kept for phones whose height-to-width ratio is at most 1.5;
        /// only the width is recomputed for them.
        /// </summary>
        protected int m_screenWidth = 320;
        protected int m_screenHeight = 480;
        protected UIRoot m_root;

        protected bool m_long;
        protected bool m_pad;
        /// <summary>
        /// Physical pixels per virtual unit of height. isLD, isSD and isHD split it at 1 and 2.
        /// </summary>
        protected float m_koef = 1f;

        protected GameObject m_commonPanel;
        protected GameObject m_modalPanel;

        /// <summary>
        /// 0 until Start runs, then 1 if the game service was connected at that moment and 2
        /// otherwise.
        /// </summary>
        public static int stanConnectionResult = 0;

        protected Vector3 cameralastposition;

        public GameObject ui ()
        {
            return gameObject.GetComponentInParent<UIRoot> ().gameObject;
        }
        
        void Start ()
        {
            // The result is read once at startup; later connection changes do not update it.
            stanConnectionResult = (SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) ? 1 : 2;

            m_root = GetComponentInParent<UIRoot> ();
            screenSizeDetection ();
            m_root.manualHeight = m_screenHeight;
            m_root.manualWidth = m_screenWidth;
            m_root.fitHeight = false;
            m_root.fitWidth = true;

            // Both child panels must exist under the UIRoot, or FindChild returns null and
            // .gameObject throws.
            m_commonPanel = m_root.transform.FindChild ("Common").gameObject;
            m_modalPanel = m_root.transform.FindChild ("Modal").gameObject;

            LGApplication.create (this);

            LGApplication.log ("ROOT", m_screenHeight + " " + m_screenWidth);
        }

        void Update ()
        {
            // Nothing, including LGApplication.update, runs until the parent holds at least five
            // UIPanels, counting inactive ones.
            if (transform.parent.GetComponentsInChildren<UIPanel>(true).Length < 5)
            {
                return;
            }

            LGApplication.update (LGCommon.now ());

            if (Camera.current != null && Camera.current.GetComponent<UICamera>() != null)
            {
                if (TouchScreenKeyboard.visible)
                {
                    // Resetting the target first means the camera eases back to the origin when no
                    // input is selected or the input is at or above y 0.
                    cameralastposition = Vector3.zero;
                    if (UIInput.selection != null)
                    {
                        if (UIInput.selection.gameObject.transform.position.y < 0)
                        {
                            Vector3 pos = new Vector3(0, TouchScreenKeyboard.area.height * LGApplication.root().height() / Screen.height, 0);
                            pos = Vector3.zero;
                            pos = new Vector3(0, -(UIInput.selection.GetComponent<UIWidget>().height / 2f + 20f), 0);
                            // MultiplyVector applies the input's rotation and scale but not its
                            // position, so pos is a world-space offset of half the widget's height
                            // plus 20 units down. The target camera y is the input's world y minus
                            // that offset.
                            pos = UIInput.selection.transform.localToWorldMatrix.MultiplyVector(pos);
                            cameralastposition = new Vector3(0, -(pos.y - UIInput.selection.gameObject.transform.position.y), 0);
                        }
                    }

                    // The lerp covers a part of the remaining distance each frame, scaled by frame
                    // time, so the camera eases toward the target instead of jumping.
                    Camera.current.transform.position = Vector3.Lerp(Camera.current.transform.position, cameralastposition, Time.deltaTime * 10);
                }
                else
                {
                    Camera.current.transform.position = Vector3.Lerp(Camera.current.transform.position, Vector3.zero, Time.deltaTime * 10);
                }
            }

            if (LGApplication.app().modalmanager().isModal(typeof(LGVPickerBase)))
            {
                // Slides the shared panel 200 units up while a LGVPickerBase modal is open, and
                // back to the origin otherwise.
                m_commonPanel.transform.localPosition = Vector3.Lerp(m_commonPanel.transform.localPosition, new Vector3(0, 200, 0), Time.deltaTime * 10);
            }
            else
            {
                m_commonPanel.transform.localPosition = Vector3.Lerp(m_commonPanel.transform.localPosition, new Vector3(0, 0, 0), Time.deltaTime * 10);
            }
        }

        void OnApplicationPause (bool pauseStatus)
        {
            // Pause events can arrive before LGApplication has been created.
            if (LGApplication.app () == null)
            {
                return;
            }

            if (pauseStatus)
            {
                LGApplication.app ().sleep ();
            }
            else
            {
                LGApplication.app ().wake ();
            }
        }

        void OnGUI ()
        {
            if (LGApplication.m_logScreen)
            {
                GUI.Label (new Rect (10, 10, Screen.width - 20, Screen.height - 20), LGApplication.m_log);
            }
        }

        protected void screenSizeDetection ()
        {
            // Height over width: 960/640 = 1.5 is not long, while 1136/640 ≈ 1.78 is long.
            // Landscape screens (below 1) are never long.
            float div = (float)Screen.height / (float)Screen.width;

            if (div < 1.0f)
            {
                m_long = false;
            }
            else if (div <= 1.5)
            {
                m_long = false;
            }
            else
            {
                m_long = true;
            }

            if (Screen.dpi > 0)
            {
                // Example: 1080x1920 at 420 dpi gives √(1080²+1920²) ≈ 2203 pixels, or about 5.2
                // inches, so it is a phone. Above 7 inches it counts as a pad. A dpi of 0 means
                // unknown and is treated as a phone.
                float inch = Mathf.Sqrt (Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
                if (inch > 7)
                {
                    m_pad = true;
                }
                else
                {
                    m_pad = false;
                }
            }
            else
            {
                m_pad = false;
            }

            if (m_pad)
            {
                if (m_long)
                {
                    m_screenHeight = 1280;
                }
                else
                {
                    m_screenHeight = 1024;
                }
            }
            else
            {
                if (m_long)
                {
                    m_screenHeight = 568;
                }
            }

            // Integer math keeps the screen's aspect ratio. A long phone at 1080x1920 gets height
            // 568 and width 568·1080/1920 = 319. Its m_koef is 1920/568 ≈ 3.38, which makes isHD()
            // true.
            m_screenWidth = m_screenHeight * Screen.width / Screen.height;
            m_koef = (float)Screen.height / (float)m_screenHeight;
        }

        public bool isPhone ()
        {
            return !m_pad;
        }

        public bool isPad ()
        {
            return m_pad;
        }

        public bool isPc ()
        {
            return false;
        }

        public bool isLong ()
        {
            return m_long;
        }

        public bool isLD ()
        {
            return (m_koef <= 1f) ? true : false;
        }

        public bool isSD ()
        {
            return (m_koef > 1.0f && m_koef < 2.0f) ? true : false;
        }

        public bool isHD ()
        {
            // The three bands cover every value: up to 1, between 1 and 2, and 2 or more.
            return (m_koef >= 2.0f) ? true : false;
        }

        public int height ()
        {
            return m_screenHeight;
        }

        public int width ()
        {
            return m_screenWidth;
        }
    }
}
