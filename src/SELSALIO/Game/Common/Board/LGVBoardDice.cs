/*
 * Die view whose value is set at once with rollTo or, with animationRollTo, after a delay framed
 * by start and stop events that carry m_number, so listeners can tell the dice apart.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// A die, placed at its parent's template widget; a roll shows the value ("Value") after half a second,
    /// between the events LG_EVENT_ROLL_DICE_START and LG_EVENT_ROLL_DICE_STOP (data: the die's number).
    /// </summary>
    public class LGVBoardDice : LGVGameObject
    {
        public int m_number;
        public int m_value;

        public static LGVBoardDice dice(string prefab, LGVObject parent, string template, int number)
        {
            GameObject o = parent.addSubview(Resources.Load(LGApplication.getPathToPrefab(prefab)));
            LGVBoardDice dice = o.GetComponent<LGVBoardDice>();
            dice.transform.localPosition = parent.find<UIWidget>(template).transform.localPosition;
            dice.name = template;
            dice.m_number = number;
            return dice;
        }

        public void Hide()
        {
            // Only deactivates the object; rollTo and animationRollTo activate it again.
            gameObject.SetActive(false);
        }

        public void rollTo(int value)
        {
            // m_value changes only here, so during an animated roll it still holds the previous
            // value.
            m_value = value;
            gameObject.SetActive(true);
            find<UILabel>("Value").text = value.ToString();
        }

        public void animationRollTo(int value)
        {
            gameObject.SetActive(true);
            // The label stays blank until the delayed rollTo fills it.
            find<UILabel>("Value").text = string.Empty;
            eventSend("LG_EVENT_ROLL_DICE_START", m_number, 0);
            later("roll", 0.5f, () =>
            {
                rollTo(value);
                eventSend("LG_EVENT_ROLL_DICE_STOP", m_number, 0);
            });
        }

        public void destroy()
        {
            eventUnsignAll();
            NGUITools.Destroy(gameObject);
        }
    }
}
