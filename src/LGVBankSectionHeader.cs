using SELSALIO.Views.UI;

/// <summary>
/// A header of the bank's sections (free, actions, buy).
/// </summary>
public class LGVBankSectionHeader : LGVListSectionHeader
{
	public static new LGVBankSectionHeader create(LGVList owner)
	{
		LGVListCellHelper helper = LGVListCell.load(owner, "LGVBankSectionHeader");
		LGVBankSectionHeader r = helper.gameObject.GetComponent<LGVBankSectionHeader>();
		r.create(helper);
		return r;
	}
}
