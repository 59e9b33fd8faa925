/*
 * Loads the header prefab as a child of the list's view, takes its header component and ties it to
 * the list through create; setTitle then writes the Title label's text.
 */
namespace SELSALIO.Views.UI
{
	/// <summary>
	/// A section's header cell with its title.
	/// </summary>
	public class LGVListSectionHeader : LGVListCell
	{
		public static LGVListSectionHeader create(LGVList owner)
		{
			LGVListCellHelper helper = LGVListCell.load(owner, "LGVListSectionHeader");
			LGVListSectionHeader r = helper.gameObject.GetComponent<LGVListSectionHeader>();
			r.create(helper);
			return r;
		}

		public void setTitle(string title)
		{
			find<UILabel>("Title").text = title;
		}
	}
}
