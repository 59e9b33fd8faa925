/*
 * Builds one bank list cell from an LGMBuy. create loads the prefab and calls setModel, which
 * picks the cell kind, fills the labels and, for an offer with an end time, schedules a repeating
 * timer event that refreshes the countdown until stop unschedules it. A touch is passed to m_bank.
 */
using System.Globalization;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Views.UI;

/// <summary>
/// A bank offer: title, amount and price; an offer with an end date counts down to it.
/// Paid store products are simple cells, a paid promotion (type 2) an action, social tasks (5-7) bonuses, the rest free.
/// </summary>
public class LGVBankBuyCell : LGVListSelectableCell
{
	public enum LGVBankCellType { LGVBankFreeCell, LGVBankSimpleCell, LGVBankActionCell, LGVBankBonusCell }

	public LGSBank m_bank;
	public LGVBankCellType m_type;
	protected LGMBuy m_model;

	public static LGVBankBuyCell create(LGVList owner, LGMBuy buy)
	{
		// The static create and the helper's create work as a pair: load the prefab, bind, then
		// fill from the model.
		LGVListCellHelper helper = LGVListCell.load(owner, "LGVBankBuyCell");
		LGVBankBuyCell r = helper.gameObject.GetComponent<LGVBankBuyCell>();
		r.create(helper);
		r.setModel(buy);
		return r;
	}

	public LGMBuy model()
	{
		return m_model;
	}

	protected void setModel(LGMBuy buy)
	{
		m_model = buy;
		if (buy.m_type == 12)
			m_type = LGVBankCellType.LGVBankSimpleCell;
		else if (buy.m_type == 2)
			m_type = LGVBankCellType.LGVBankActionCell;
		else if (buy.m_type >= 5 && buy.m_type <= 7)
			m_type = LGVBankCellType.LGVBankBonusCell;
		else
			m_type = LGVBankCellType.LGVBankFreeCell;
		find<UILabel>("Title").text = buy.m_title;
		// The amount is divided by 100 before formatting, so 250000 shows as 2500.
		find<UILabel>("Amount").text = LGCommon.moneyFormatted(buy.m_amount / 100);
		// Only types 12 and 2 show a price, with two decimals in the invariant culture, e.g. 4.5
		// with its currency as "4.50 " and the currency; the rest show the free text.
		find<UILabel>("Price").text = buy.m_type == 12 || buy.m_type == 2 ? buy.m_price.ToString("0.00", CultureInfo.InvariantCulture) + " " + buy.m_currency : localizable("bank.free", "Free");
		if (buy.m_end > 0)
		{
			// The event name carries the offer id, so each cell's timer is its own.
			eventSign("/event/bank/timer/" + buy.m_id, onTimer);
			eventSchedule("/event/bank/timer/" + buy.m_id, 0, 1000, 0, null);
		}
	}

	protected void onTimer(LGEvent e)
	{
		// m_end is compared with now in seconds: with m_end 1000 and now 940000 ms, 60 seconds are
		// left; a past end shows 0.
		long left = m_model.m_end - LGApplication.now() / 1000;
		find<UILabel>("Timer").text = LGCommon.timeFormatted(left > 0 ? (int)left : 0);
	}

	public void stop()
	{
		// Uses the same id-based name as setModel, so only this cell's timer stops.
		eventUnschedule("/event/bank/timer/" + m_model.m_id);
	}

	public override void onSelect()
	{
		if (m_bank != null)
			m_bank.onSelect(this);
	}
}
