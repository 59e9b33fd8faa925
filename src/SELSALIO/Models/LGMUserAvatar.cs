/*
 * Adds nothing to LGMObject except a public parameterless constructor.
 */
namespace SELSALIO.Models
{
	public class LGMUserAvatar : LGMObject
	{
		public LGMUserAvatar( ) {}
	}
}
