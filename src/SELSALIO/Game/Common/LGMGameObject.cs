/*
 * Adds no members to LGMObject; LGMActiveObject derives directly from it.
 */
using SELSALIO.Models;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Messages;
using SELSALIO.Game.Common.Player;
using UnityEngine;

namespace SELSALIO.Game.Common
{
	public class LGMGameObject:LGMObject
	{
		public LGMGameObject() : base()
		{
		}
	}
}
