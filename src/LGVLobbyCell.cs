/*
 * Implements a lobby list cell: create loads the LGVLobbyCell prefab into a list and initialises
 * it, setTitle writes the label named GameName, and selection is forwarded to the owning
 * LGSLobby's open.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Views.UI;

public class LGVLobbyCell : LGVListSelectableCell {
    public LGSLobby m_parent;

    public static LGVLobbyCell create(LGVList owner) {
        LGVListCellHelper helper = LGVListCell.load(owner, "LGVLobbyCell");
        LGVLobbyCell r = helper.gameObject.GetComponent<LGVLobbyCell>();
        r.create(helper);
        return r;
    }

    public void onOpen() {
    }

    public void onInfo() {
    }

    public void setTitle(string title) {
        // Searches inactive children too and stops at the first GameName label.
        UILabel[] labels = this.gameObject.GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; ++i)
        {
            if (labels[i].name == "GameName")
            {
                labels[i].text = title;
                break;
            }
        }
    }

    public override void onSelect() {
        m_parent.open(this);
    }
}
