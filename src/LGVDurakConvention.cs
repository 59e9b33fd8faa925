/*
 * A settings view for creating a Durak game. onCreate builds an LGMDurakConvention model with
 * defaults, shows its values in labels and picks the game icon from the adapter's game handle.
 * Most ...Touch methods fill a key-to-label dictionary and open a single picker, whose callback is
 * the matching ...Change method; that method writes the chosen key to the label and, for places,
 * bet and deck, to the model. Place count and deck restrict each other: the deck picker offers
 * only the decks allowed for the current count, and a place change resets a deck that has become
 * invalid to deck 1. onCreateTouch hands the model to the adapter.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Views.UI;

public class LGVDurakConvention : LGVGameConvention
{
  /// <summary>
  /// Last picker key for each setting; the places, bet and deck pickers refresh theirs from the
  /// model before preselecting it.
  /// </summary>
  protected string m_betSelected = "25";
  protected string m_placesSelected = "25";
  protected string m_timeSelected = "Superblitz";
  protected string m_gameTypeSelected = "25";
  protected string m_prioritySelected = "25";
  protected string m_neighboursSelected = "25";

  protected LGVDurakConvention()
  {
  }

  override protected void onCreate()
  {
    // The model is rebuilt with defaults on each create, so choices made before are not carried
    // over.
    m_model = new LGMDurakConvention();
    m_model.m_adapter = m_adapter;
    m_model.loadDefault();

    (m_adapter.window.m_navbar as LGVNavBarLobby).caption = localizable("games."+m_adapter.gameHandle(), string.Empty);

    LGMDurakConvention model = m_model as LGMDurakConvention;
    // A game type other than 1, 2 or 3 leaves the game-name label unchanged.
    if (model.m_gameType == 1)
    {
      find<LGVObject>("GameName").find<UILabel>("Label").text = localizable("durak.durak_game_podkidnoy", string.Empty);
    }
    else if (model.m_gameType == 2)
    {
      find<LGVObject>("GameName").find<UILabel>("Label").text = localizable("durak.durak_game_perevodnoy", string.Empty);
    }
    else if (model.m_gameType == 3)
    {
      find<LGVObject>("GameName").find<UILabel>("Label").text = localizable("durak.durak_game_dozavallo", string.Empty);
    }

    find<LGVObject>("Create").find<UILabel>().text = localizable("durak.durak_convention_create", string.Empty);

    // Team games show a fixed 2 x 2, and onPlacesTouch opens no picker for them.
    if (model.m_team)
    {
      find<LGVObject>("PlaceCount").find<UILabel>("Label").text = "2 x 2";
    }
    else
    {
      find<LGVObject>("PlaceCount").find<UILabel>("Label").text = m_model.m_placeCount.ToString();
    }

    // The model keeps the bet scaled by 100: a stored 2500 shows as 25, and onBetChange multiplies
    // the picked key by 100 again.
    find<LGVObject>("Bet").find<UILabel>("Label").text = (m_model.m_bet/100).ToString();
    // Seconds are shown as m:ss; for example 100 gives 1:40 and 60 gives 1:00.
    find<LGVObject>("TimeTurn").find<UILabel>("Label").text = (m_model.m_timeTurn/60) + ":" + (m_model.m_timeTurn%60).ToString("00");
    find<LGVObject>("TimeGame").find<UILabel>("Label").text = (m_model.m_timeGame/60) + ":" + (m_model.m_timeGame%60).ToString("00");

    // Any deck value other than 2 or 3, including 1, shows the 36-card label.
    if (model.m_deck == 1)
    {
      find<LGVObject>("GameType").find<UILabel>("Label").text = localizable("durak.durak_game_36");
    }
    else if (model.m_deck == 2)
    {
      find<LGVObject>("GameType").find<UILabel>("Label").text = localizable("durak.durak_game_24");
    }
    else if (model.m_deck == 3)
    {
      find<LGVObject>("GameType").find<UILabel>("Label").text = localizable("durak.durak_game_52");
    }
    else
    {
      find<LGVObject>("GameType").find<UILabel>("Label").text = localizable("durak.durak_game_36");
    }

    // Priority and neighbours labels always start at their off text, whatever the model holds.
    find<LGVObject>("Priority").find<UILabel>("Label").text = localizable("durak.durak_game_prio_off");
    find<LGVObject>("Neighbours").find<UILabel>("Label").text = localizable("durak.durak_game_add_off");

    find<LGVObject>("Private").find<UILabel>("PrivateLabel").text = localizable("durak.durak_convention_private", string.Empty);
    find<LGVToggle>("Private").check = m_model.m_private;
    find<LGVObject>("Password").find<UILabel>().text = localizable("durak.durak_convention_password", string.Empty);
    // The password field and its collider are enabled only for private games, the same rule
    // onPrivateChange applies later.
    find<UIInput>("Password").enabled = m_model.m_private;
    find<LGVObject>("Password").find<BoxCollider>().enabled = m_model.m_private;
    if (m_model.m_private)
    {
      find<UIInput>("Password").value = m_model.m_password;
    }

    // Every BoxCollider under this view gets a UIDragScrollView bound to the parent scroll view,
    // so a drag that starts on a control still scrolls the list.
    BoxCollider[] colliders = finds<BoxCollider>();
    UIScrollView scrollview = gameObject.GetComponentInParent<UIScrollView>();
    for (int i=0; i<colliders.Length; ++i)
    {
      UIDragScrollView dscrollview = colliders [i].gameObject.AddComponent<UIDragScrollView>();
      dscrollview.scrollView = scrollview;
    }

    // Handles with and without the offline suffix share an icon; a handle that matches none of
    // these leaves the icon texture as it was.
    if (m_adapter.gameHandle() == "durak2_podkidnoy" || m_adapter.gameHandle() == "durak2_offline")
    {
      find<UITexture>("gameIcon").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("gameicons/ui_game_icon_small_98"));
    }
    else if (m_adapter.gameHandle() == "durak2_perevodnoy" || m_adapter.gameHandle() == "durak2_perevodnoy_offline")
    {
      find<UITexture>("gameIcon").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("gameicons/ui_game_icon_small_99"));
    }
    else if (m_adapter.gameHandle() == "durak2_dozavala" || m_adapter.gameHandle() == "durak2_dozavala_offline")
    {
      find<UITexture>("gameIcon").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("gameicons/ui_game_icon_small_100"));
    }
    else if (m_adapter.gameHandle() == "durak2_teams" || m_adapter.gameHandle() == "durak2_teams_offline")
    {
      find<UITexture>("gameIcon").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("gameicons/ui_game_icon_small_97"));
    }
    else if (m_adapter.gameHandle() == "durak2_teams_p" || m_adapter.gameHandle() == "durak2_teams_p_offline")
    {
      find<UITexture>("gameIcon").mainTexture = Resources.Load<Texture>(LGApplication.getPathToImg("gameicons/ui_game_icon_small_107"));
    }
  }

  public void onPlacesChange(string value, string key)
  {
    find<LGVObject>("PlaceCount").find<UILabel>("Label").text = value;
    m_placesSelected = key;
    m_model.m_placeCount = LGCommon.stringToInt (key);
    // Deck 2 allows at most 4 places and deck 3 at least 4. For example, picking 5 places with
    // deck 2, or 3 places with deck 3, resets the deck to 1 and its label.
    if ((((m_model as LGMDurakConvention).m_deck == 2) && m_model.m_placeCount > 4) ||
        (((m_model as LGMDurakConvention).m_deck == 3) && m_model.m_placeCount < 4)
    )
    {
      (m_model as LGMDurakConvention).m_deck = 1;
      find<LGVObject>("GameType").find<UILabel>("Label").text = localizable("durak.durak_game_36");
    }
  }

  public void onPlacesTouch()
  {
    LGMDurakConvention model = m_model as LGMDurakConvention;
    if (model.m_team)
    {
      // Team games keep their fixed place count, so no picker opens.
      return;
    }

    // Both the key and the label are the place count, from 2 to 6.
    Dictionary<string, string> pnt = new Dictionary<string, string>();
    pnt.Add("2","2");
    pnt.Add("3","3");
    pnt.Add("4","4");
    pnt.Add("5","5");
    pnt.Add("6","6");
    LGVSinglePicker picker = LGCommon.StringPickerShow("Picker/LGVPicker", pnt, onPlacesChange) as LGVSinglePicker;
    // Preselects from the model's current count, not from the last picked key.
    m_placesSelected = m_model.m_placeCount.ToString();
    picker.selectedItem = m_placesSelected;
  }

  public void onBetChange(string value, string key)
  {
    find<LGVObject>("Bet").find<UILabel>("Label").text = value;
    m_betSelected = key;
    // Key 25 gives a stored bet of 2500, which is also used as the chip price; Create is disabled
    // while that bet exceeds the session balance.
    m_model.m_bet = LGCommon.stringToInt (key) * 100;
    m_model.m_chipPrice = m_model.m_bet;
    if (m_model.m_bet > LGApplication.app().session().balance())
    {
      find<UIButton>("Create").isEnabled = false;
    }
    else
    {
      find<UIButton>("Create").isEnabled = true;
    }
  }

  public void onBetTouch()
  {
    // minimum bet
    Dictionary<string, string> pnt = new Dictionary<string, string>();
    // Keys are in display units; onBetChange scales them by 100.
    pnt.Add("25","25");
    pnt.Add("100","100");
    pnt.Add("200","200");
    pnt.Add("500","500");
    pnt.Add("1000","1000");
    pnt.Add("5000","5000");
    pnt.Add("25000","25000");
    pnt.Add("100000","100000");
    pnt.Add("250000","250000");
    pnt.Add("500000","500000");
    LGVSinglePicker picker = LGCommon.StringPickerShow("Picker/LGVPicker", pnt, onBetChange) as LGVSinglePicker;
    // Divides back to display units so the key matches a picker entry; for example, a stored 10000
    // selects 100.
    m_betSelected = (m_model.m_bet/100).ToString();
    picker.selectedItem = m_betSelected;
  }

  public void onTimeChange(string value, string key)
  {
    m_timeSelected = key;
    // Superblitz gives 20 s per turn and 60 s per game, shown as 0:20 and 1:00. An unknown key
    // leaves both times unchanged, but the labels are still redrawn.
    if (key == "Normal")
    {
      m_model.m_timeTurn = 100;
      m_model.m_timeGame = 300;
    }
    else if (key == "Blitz")
    {
      m_model.m_timeTurn = 60;
      m_model.m_timeGame = 180;
    }
    else if (key == "Superblitz")
    {
      m_model.m_timeTurn = 20;
      m_model.m_timeGame = 60;
    }
    find<LGVObject>("TimeTurn").find<UILabel>("Label").text = (m_model.m_timeTurn/60) + ":" + (m_model.m_timeTurn%60).ToString("00");
    find<LGVObject>("TimeGame").find<UILabel>("Label").text = (m_model.m_timeGame/60) + ":" + (m_model.m_timeGame%60).ToString("00");
  }

  public void onTimeTurnTouch()
  {
  }

  public void onTimeGameTouch()
  {
  }

  public void onGameTypeChange(string value, string key)
  {
    find<LGVObject>("GameType").find<UILabel>("Label").text = value;
    // The key is the deck number from onGameTypeTouch's dictionary and is stored on the model as
    // an int.
    m_gameTypeSelected = key;
    (m_model as LGMDurakConvention).m_deck = LGCommon.stringToInt (key);
  }

  public void onGameTypeTouch()
  {
    // deck type
    Dictionary<string, string> pnt = new Dictionary<string, string>();
    // The 36-card deck is always offered, the 24-card deck only for up to 4 places and the 52-card
    // deck only for 4 or more places, so with exactly 4 places all three appear.
    pnt.Add("1", localizable("durak.durak_game_36", string.Empty));
    if (m_model.m_placeCount < 5)
    {
      pnt.Add("2", localizable("durak.durak_game_24", string.Empty));
    }
    if (m_model.m_placeCount > 3)
    {
      pnt.Add("3", localizable("durak.durak_game_52", string.Empty));
    }
    LGVSinglePicker picker = LGCommon.StringPickerShow("Picker/LGVPicker", pnt, onGameTypeChange) as LGVSinglePicker;
    m_gameTypeSelected = (m_model as LGMDurakConvention).m_deck.ToString();
    picker.selectedItem = m_gameTypeSelected;
  }

  public void onPriorityChange(string value, string key)
  {
    // end turn priority
    find<LGVObject>("Priority").find<UILabel>("Label").text = value;
    // Only the label and the key change here; the model is not updated for this setting.
    m_prioritySelected = key;
  }

  public void onPriorityTouch()
  {
  }

  public void onNeighboursChange(string value, string key)
  {
    // add cards from neighbours
    find<LGVObject>("Neighbours").find<UILabel>("Label").text = value;
    // As with priority, only the label and the key change; nothing is written to the model.
    m_neighboursSelected = key;
  }

  public void onNeighboursTouch()
  {
  }

  public void onPrivateChange()
  {
    // Does nothing until onCreate has created the model.
    if (m_model != null)
    {
      m_model.m_private = find<LGVToggle>("Private").check;
      find<UIInput> ("Password").enabled = m_model.m_private;
      find<LGVObject>("Password").find<BoxCollider>().enabled = m_model.m_private;
      // Turning private off clears the password input field; this method itself does not change
      // m_password.
      if (!m_model.m_private)
      {
        find<UIInput>("Password").value = string.Empty;
      }
    }
  }

  public void onPasswordChange()
  {
    // The text is copied on every change and again when editing ends, so the model holds the
    // latest input.
    m_model.m_password = find<UIInput>("Password").value;
  }

  public void onPasswordBegin()
  {
  }

  public void onPasswordEnd()
  {
    m_model.m_password = find<UIInput>("Password").value;
  }

  public void onCreateTouch()
  {
    // Hands the edited model to the adapter; the Create button may already have been disabled by
    // onBetChange when the bet exceeds the balance.
    m_adapter.gameApplyConvention(m_model);
  }
}
