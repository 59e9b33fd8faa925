/*
 * A grid cell for one room table that shows seat and watcher counts and the bet. create loads the
 * prefab and finds its two labels. setTable stores the model and redraws the labels, and onSelect
 * hands the cell to its LGSRoom through open.
 */
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Views.UI;

public class LGVRoomTableCell : SELSALIO.Views.UI.LGVCollectionCell
{
    public LGMTable m_table;
    public LGSRoom m_parent;
    UILabel m_name;
    UILabel m_count;
    
    public LGVRoomTableCell() { }

    //но предпочтительней создавать объекты через этот метод
    public static LGVRoomTableCell create(LGVList owner)
    {
        LGVListCellHelper helper = LGVListCell.load(owner, "LGVRoomTableCell");
        LGVRoomTableCell c = helper.gameObject.GetComponent<LGVRoomTableCell>();
        c.create(helper);

        UILabel[] labels = c.gameObject.GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i].name == "GameName")
            {
                c.m_name = labels[i];
            }

            if (labels[i].name == "UserCount")
            {
                c.m_count = labels[i];
            }
        }
        c.m_name = c.find<UILabel>("GameName");
        c.m_count = c.find<UILabel>("UserCount");

        return c;
    }

    public void onOpen()
    {
    }

    public void onInfo()
    {
    }

    public void setTable(LGMTable table)
    {
        m_table = table;
        updateCell();
    }

    public void updateCell()
    {
        if (m_table == null) 
        { 
            return; 
        }
        // Example: 3 occupied of 4 places with 2 watchers shows "3/4(2)", and with no watchers it
        // shows "3/4".
        m_name.text = m_table.m_placeOccupied.ToString() + "/" + m_table.m_places.Count + ((m_table.m_watchers.Count > 0) ? "(" + m_table.m_watchers.Count.ToString() + ")" : string.Empty);
        // Example: a bet of 2500 shows as "25".
        m_count.text = (m_table.m_bet / 100).ToString();
    }

    public override void onSelect()
    {
        // m_parent is set by LGSRoom when it creates each cell.
        m_parent.open(this);
    }
}
