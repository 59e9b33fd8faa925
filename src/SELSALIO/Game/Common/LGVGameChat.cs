using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// The table's chat, a modal over the game: the messages so far ("Line0"...), the input "Message" and
    /// its Send.
    /// </summary>
    public class LGVGameChat : LGVObject
    {
        LGAdapterStandard m_adapter;

        public void show(LGAdapterStandard adapter)
        {
            m_adapter = adapter;
            eventSign(LGAdapterStandard.eventChat, onChat);
            onChat(null);
        }

        void onChat(LGEvent e)
        {
            List<string> lines = m_adapter.m_chat;
            for (int i = 0; i < lines.Count; i++)
                find<UILabel>("Line" + i).text = lines[i];
        }

        public void onSendTouch()
        {
            UIInput input = find<UIInput>("Message");
            if (string.IsNullOrEmpty(input.value))
                return;
            m_adapter.gameChat(input.value);
            input.value = string.Empty;
        }

        public void onCloseTouch()
        {
            LGApplication.app().modalmanager().modalHide(typeof(LGVGameChat), true);
        }
    }
}
