/*
 * View of the local player's seat. It has a hand whose cards can be swiped and dragged, plus red
 * and green action buttons. updateDurak, reached through LGVDurak.updateDurak after recovery,
 * marks playable hand cards from the model's availability map, shades the rest and chooses which
 * button to show. The take and pass actions themselves are sent by LGVDurak's button handlers.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using UnityEngine;

namespace SELSALIO.Game.Durak.Place
{
    public class LGVDurakPlaceMy : LGVGamePlaceMy
    {
        public LGVCardHandActive m_hand;
        public LGMDurakPlace m_durak;

        public LGVDurakPlaceMy() {}

        protected override void onCreate()
        {
            base.onCreate();
        }

        void Start()
        {
            m_durak = (m_model as LGMDurakPlace);
            // The hand is created in Start, so updateDurak returns early until then.
            m_hand = LGVCardHandActive.handA(m_durak.m_hand, "game/deckRussian/LGVHandActive", m_game, this, "game/deckRussian/LGVCard", "Place0Field");
            m_hand.m_swiping = true;
            m_hand.m_dragging = true;

            // The empty-state button gets the exit title. All four action buttons start hidden and
            // only updateDurak shows red or green.
            buttonTitleEmpty(localizable("game.game_exit"));
			m_buttonWhite.gameObject.SetActive(false);
			m_buttonRed.gameObject.SetActive(false);
			m_buttonYellow.gameObject.SetActive(false);
			m_buttonGreen.gameObject.SetActive(false);
        }

        // override
        protected sealed override void onEnterAsCreator() {}

        // override
        protected sealed override void onLeaveAsCreator() {}

        // override
        protected sealed override void onEnterAsWaiter() {}

        // override
        protected sealed override void onLeaveAsWaiter()
        {
            onDestroy();
        }

        // override
        protected sealed override void onEnterAsPlayer() {}

        // override
        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        // override
        protected sealed override void onEnterAsWatcher() {}

        // override
        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        // override
        protected sealed override void onDestroy()
        {
            if (m_hand != null)
                NGUITools.Destroy(m_hand.gameObject);
            m_hand = null;
        }

		// override
		protected sealed override void onGameEnd()
		{
			blockButton();
		}


        // override
        protected sealed override void onLoadRecoverData(LGData data, bool immediate)
        {
            if (m_hand != null)
            {
                m_hand.m_immediate = immediate;
                m_hand.restore();
                m_hand.m_immediate = false;
            }
        }

        public void updateDurak()
        {
            // No hand yet, or no availability from the model, leaves everything as it is.
            if (m_hand == null || (m_game.m_model as LGMDurak).getAvail() == null)
                return;
			logMsg("Update Avail" + (m_game.m_model as LGMDurak).getAvail().Count);
            bool available = false;
            // First pass: a card is active exactly when its id is in the availability map.
            // available records whether any card is.
            foreach (LGVCard v in m_hand.cards())
            {
				if ((m_game.m_model as LGMDurak).getAvail().ContainsKey(v.m_model.m_id))
                {
                    v.m_active = true;
                    available = true;
                }
                else
                {
                    v.m_active = false;
                }
		    }
            // Second pass: unplayable cards are shaded only when at least one card is playable.
            // For example, 2 playable cards out of 6 shades 4, while 0 playable shades none.
            foreach (LGVCard v in m_hand.cards())
            {
				if ((m_game.m_model as LGMDurak).getAvail().ContainsKey(v.m_model.m_id))
                {
                    v.shadowed = false;
                }
                else
                {
                    v.shadowed = available;
                }
		    }

            if (m_buttonRed == null || m_buttonGreen == null)
            {
                return;
            }
			// The seat whose id matches next() gets the take button and never the pass button.
			if ((m_game.m_model as LGMDurak).next() == m_durak.m_place.m_id)
			{
				m_buttonRed.gameObject.SetActive(true);
				buttonTitleRed(localizable("durak.durak_game_take"));
				m_buttonGreen.gameObject.SetActive(false);
				bool gap = false;
				foreach (LGMCard card in (m_game.m_model as LGMDurak).m_field.cards())
				{
					if (card.m_gap)
					{
						gap = true;
					}
				}
                // Even with a gap on the field, takes() equal to 1 hides the take button.
                if ((m_game.m_model as LGMDurak).takes() == 1)
                {
                    gap = false;
                }
				if (gap)
				{
    				m_buttonRed.gameObject.SetActive(true);
				}
				else
				{
    				m_buttonRed.gameObject.SetActive(false);
				}
			}
			else
			{
				// Every other seat gets pass, hidden whenever a field card has a gap. When takes()
				// is 1, gaps are ignored and the pass1 title is used. An empty field or an empty
				// own hand still hides the button. For example, 2 field cards without gaps and 3
				// cards in hand show pass.
				m_buttonRed.gameObject.SetActive(false);
				m_buttonGreen.gameObject.SetActive(true);
				buttonTitleGreen(localizable("durak.durak_game_pass"));
				bool gap = false;
				foreach (LGMCard card in (m_game.m_model as LGMDurak).m_field.cards())
				{
					if (card.m_gap)
					{
						gap = true;
					}
				}
                if ((m_game.m_model as LGMDurak).takes() == 1)
                {
                    gap = false;
            		buttonTitleGreen(localizable("durak.durak_game_pass1"));
                }
                if ((m_game.m_model as LGMDurak).m_field.cardCount() == 0 ||
                    m_durak.m_hand.cardCount() == 0)
                {
                    gap = true;
                }
                
				m_buttonGreen.gameObject.SetActive(!gap);
			}
        }

        /// <summary>
        /// Hides both action buttons; called from onGameEnd.
        /// </summary>
        public void blockButton()
        {
			m_buttonRed.gameObject.SetActive(false);
			m_buttonGreen.gameObject.SetActive(false);
		}
    }
}
