/*
 * Adds no members to LGMGameObject and only chains to its parameterless constructor; LGMGame
 * derives directly from it.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Messages;
using SELSALIO.Game.Common.Player;
using SELSALIO.Models;
using SELSALIO.Structures;
using SELSALIO.Game.Common.Convention;
using UnityEngine;

namespace SELSALIO.Game.Common
{
	public class LGMActiveObject:LGMGameObject
	{
		public LGMActiveObject():base()
		{
		}
	}
}
