/*
 * Gives the local player's place five colour buttons (Empty, White, Red, Yellow and Green), each
 * with a settable caption. A touch on any of them is forwarded to the owning game together with
 * this place. onCreate looks the buttons up by child name. The title setters and touch handlers
 * then use those references and do nothing for a button or game that is absent.
 */
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Graphic;
using SELSALIO.Common.Audio;
using SELSALIO.Game.Common.Data;

namespace SELSALIO.Game.Common.Place
{
    //=========================================================================
    public class LGVGamePlaceMy : LGVGamePlace
    {
        // -------------------------------------------
        protected UIButton m_buttonEmpty;
        protected UIButton m_buttonWhite;
        protected UIButton m_buttonRed;
        protected UIButton m_buttonYellow;
        protected UIButton m_buttonGreen;

        // -------------------------------------------
        public LGVGamePlaceMy() : base()
        {
        }

        // -------------------------------------------
        override protected void onCreate()
        {
            // Each button is resolved by its child object name, so a renamed or removed child
            // leaves its field null and the matching title setter becomes a no-op.
            m_buttonEmpty = find<UIButton>("ButtonEmpty");
            m_buttonWhite = find<UIButton>("ButtonWhite");
            m_buttonRed = find<UIButton>("ButtonRed");
            m_buttonYellow = find<UIButton>("ButtonYellow");
            m_buttonGreen = find<UIButton>("ButtonGreen");
        }

        // -------------------------------------------
        public virtual void buttonTitleEmpty(string title)
        {
            if (m_buttonEmpty != null)
            {
                // The caption is the first UILabel found on the button or its children, so the
                // button layout must contain a label.
                var label = m_buttonEmpty.GetComponentInChildren<UILabel>();
                label.text = title;
            }
        }

        // -------------------------------------------
        public virtual void buttonTitleWhite(string title)
        {
            if (m_buttonWhite != null)
            {
                var label = m_buttonWhite.GetComponentInChildren<UILabel>();
                label.text = title;
            }
        }
        // -------------------------------------------
        public virtual void buttonTitleRed(string title)
        {
            if (m_buttonRed != null)
            {
                var label = m_buttonRed.GetComponentInChildren<UILabel>();
                label.text = title;
            }
        }
        // -------------------------------------------
        public virtual void buttonTitleYellow(string title)
        {
            if (m_buttonYellow != null)
            {
                var label = m_buttonYellow.GetComponentInChildren<UILabel>();
                label.text = title;
            }
        }
        // -------------------------------------------
        public virtual void buttonTitleGreen(string title)
        {
            if (m_buttonGreen != null)
            {
                var label = m_buttonGreen.GetComponentInChildren<UILabel>();
                label.text = title;
            }
        }

        //--------------------------------------------
        public virtual void onButtonEmptyTouch()
        {
            if (m_game != null)
            {
                // The place passes itself so the game can tell which seat pressed the button; when
                // no game is attached the touch is silently dropped.
                m_game.onButtonEmptyTouch(this);
            }
        }

        //--------------------------------------------
        public virtual void onButtonWhiteTouch()
        {
            if (m_game != null)
            {
                m_game.onButtonWhiteTouch(this);
            }
        }

        //--------------------------------------------
        public virtual void onButtonRedTouch()
        {
            if (m_game != null)
            {
                m_game.onButtonRedTouch(this);
            }
        }

        //--------------------------------------------
        public virtual void onButtonGreenTouch()
        {
            if (m_game != null)
            {
                m_game.onButtonGreenTouch(this);
            }
        }

        //--------------------------------------------
        public virtual void onButtonYellowTouch()
        {
            if (m_game != null)
            {
                m_game.onButtonYellowTouch(this);
            }
        }
    }
}
