/*
 * Holds a table's game settings: places, chips, bet, timers, privacy and extra string attributes.
 * loadConvention reads them from LGData and saveConvention writes them back; each ends with an
 * overridable hook for subclass fields. saveConvention also writes the data to a local file named
 * from the game id, room id and application version, and restoreConvention reads that same file
 * back. checkBalance and betToString derive values from the bet and chip settings.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Control;
using SELSALIO.Common.File;
using SELSALIO.Game.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Convention
{
  public class LGMGameConvention: LGMGameObject
  {
    public LGGameBase   m_adapter;
    public LGMTable     m_table;
    public string       m_name;
    public int          m_placeCount;
    public int          m_chipCount;
    public int          m_chipPrice;
    public int          m_bet;
    public int          m_fee;
    public int          m_timeTurn;
    public int          m_timeGame;
    public string       m_password;
    public bool         m_private;
    public bool         m_watch;
    //
    public Dictionary<string, string> m_attrs;
    //
    // Конструктор.
    public LGMGameConvention()
    {
      m_adapter     = null;
      m_table       = null;
      m_name        = string.Empty;
      m_placeCount  = 0;
      m_bet         = 0;
      m_fee         = 0;
      m_timeTurn    = 0;
      m_timeGame    = 0;
      m_password    = string.Empty;
      m_private     = false;
      m_watch       = true;
      m_attrs       = new Dictionary<string, string>();
    }
    //
    // Загрузка конвента.
    public void loadConvention(LGData data)
    {
      m_placeCount  = data.attrInt("places");
      m_chipCount   = data.attrInt("chcn");
      m_chipPrice   = data.attrInt("chpr");
      m_bet         = data.attrInt("bet");
      m_watch       = data.attrBool("observe");
      m_timeTurn    = data.attrInt("turntime");
      m_timeGame    = data.attrInt("roundtime");
      // A game counts as private whenever a key attribute is present, and the password is then
      // that attribute's value.
      m_private     = data.isAttr("key");
      m_password    = m_private?data.attr("key"):string.Empty;
      // Subclass fields are read after the common ones.
      doLoadConvention(data);
    }

    public virtual void loadDefault() {}

    protected virtual void doLoadConvention(LGData d) {}
    //
    // Сохранение конвента.
    public LGData saveConvention()
    {
      LGData data   = new LGData("convention");
      data.attrAddInt("places",   m_placeCount);
      data.attrAddInt("chcn",     m_chipCount);
      data.attrAddInt("chpr",     m_chipPrice);
      data.attrAddInt("bet",      m_bet);
      data.attrAddInt("turntime", m_timeTurn);
      data.attrAddInt("roundtime",m_timeGame);
      data.attrAddInt("observe",  m_watch?1:0);
      // Other attrs.
      foreach (string attr in m_attrs.Keys)
      {
        // Extra attributes are written before the subclass hook runs.
        data.attrAdd(attr, m_attrs[attr]);
      }
      doSaveConvention(data);
      //
      if (m_private) data.attrAdd("key",  m_password);
      storeConvention(data);
      if (m_private) data.attrSet("key",  m_password.urlEncode());
      return data;
    }

    protected virtual void doSaveConvention(LGData d) {}
    //
    // Восстановление конвента.
    public LGData restoreConvention()
    {
      // This name must match the one built in storeConvention, and both need m_adapter set.
      string fileName = "game." + m_adapter.gameId() + "." + m_adapter.roomId () + "." + 
        LGApplication.app().version() + ".convention";

      // Загрузка предыдущей ситуации.
      LGFileString data = new LGFileString();
      data.load(fileName);
      string content  = data.contentString();
      // A missing or empty file, or content that fails to parse, gives null.
      if (content       == null) return null;
      if (content.Length== 0   ) return null;
      //
      LGData dataCnv = new LGData();
      if (!dataCnv.fromString(content))
      {
        return null;
      }
      return dataCnv;
    }
    //
    // Store.
    public void storeConvention(LGData data)
    {
      string fileName = "game." + m_adapter.gameId() + "." + m_adapter.roomId () + "." + 
        LGApplication.app().version() + ".convention";

      LGFileString fileData = new LGFileString();
      fileData.contentStringSet(data.toString());
      fileData.save(fileName);
    }
    //
    /// <summary>
    /// Проверка баланса.
    /// </summary>
    /// <returns>Результат проверки.</returns>
    public bool checkBalance()
    {
      // Returns false when the session balance is below the bet; an equal balance passes.
      if (LGApplication.app().session().balance() < m_bet)
      {
        return false;
      }
      return true;
    }
    //
    /// <summary>
    /// Преобразование ставки к строке.
    /// </summary>
    /// <returns>Строка.</returns>
    public string betToString()
    {
      if (m_chipCount == 50)
      {
        // Uses integer division: a chip price of 1000 shows " 20/10".
        return " " + (m_chipPrice / 50) + "/" + (m_chipPrice / 100);
      }
      // Example: a bet of 250 shows "(L) 2".
      return "(L) " + (m_bet / 100).ToString();
    }

    /// <summary>
    /// Base conventions are not team games; subclasses may override this.
    /// </summary>
    public virtual bool team() { return false; }
  }
}
