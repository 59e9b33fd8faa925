using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

/// <summary>
/// A row of the present list: picture, name and price of one gift; named "gift.ID".
/// </summary>
public class LGVGiftCell : LGVObject
{
	public Action<LGMGift> onGiftCellTouch;
	protected LGMGift m_gift;

	public void setGift(LGMGift g)
	{
		m_gift = g;
		gameObject.name = "gift." + g.m_id;
		find<UILabel>("Name").text = g.m_name;
		find<UILabel>("Price").text = LGCommon.moneyFormatted(g.m_unitPrice);
		LGVImagePresent.imagePresent(find<UIWidget>("Icon"), "ui_gift_unknown").presentDownloadfromHttp(g);
	}

	/// <summary>
	/// The prefab's button is wired to this.
	/// </summary>
	public void onTouch()
	{
		if (onGiftCellTouch != null)
			onGiftCellTouch(m_gift);
	}
}
