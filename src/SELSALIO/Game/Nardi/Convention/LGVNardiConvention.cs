/*
 * Declares the Nardi game convention view as a subclass of the common game convention view that
 * adds no members.
 */
using UnityEngine;
using Res = SELSALIO.Common.LGResource;
using LGU = SELSALIO.Common.LGUtils;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Resource;
using SELSALIO.Common.Scene;
using SELSALIO.Common.Convention;
using SELSALIO.Common.XML;

namespace SELSALIO.Game.Nardi.Convention
{
	public class LGVNardiConvention : Common.Convention.LGVGameConvention
	{
        
    }
}
