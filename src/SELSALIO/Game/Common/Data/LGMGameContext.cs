/*
 * Splits game data into per-user nodes, keyed by their places attribute, and a game node, and
 * keeps the whole data and the table as well. doLoad then lets subclasses read more.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Control;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data
{
  public class LGMGameContext: LGMGameObject
  {
    public LGData                     m_data;
    public LGMTable                   m_table;
    public Dictionary<int, LGData>    m_dataUsers;
    public LGData                     m_dataGame;

    //
    public LGMGameContext(): base()
    {
      m_data      = null;
      m_table     = null;
      m_dataUsers = null;
      m_dataGame  = null;
    }
    //
    public LGMGameContext(LGMTable table, LGData data) { load(table, data); }
    //
    public void load(LGMTable table, LGData data)
    {
      m_table     = table;
      m_data      = data;
      m_dataUsers = new Dictionary<int, LGData>();
      LGData dataData = data.node("data");
      LGData dataUsers = dataData.node("users");
      for (int i = 0; i < dataUsers.nodeCount(); i++)
      {
        LGData dataUser = dataUsers.node(i);
        // Dictionary.Add throws when two users have the same places value.
        m_dataUsers.Add(dataUser.attr("places").stringToInt(), dataUser);
      }
      m_dataGame = dataData.node("game");
      //
      doLoad(table, data);
    }
    
    protected virtual void doLoad(LGMTable table, LGData data) {}
  }
}
