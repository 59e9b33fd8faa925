// Namespaces that files import but that supply nothing.
namespace SELSALIO.Common.Control {} namespace SELSALIO.Common.Assets {} namespace SELSALIO.Common.Net {} namespace SELSALIO.Common.UI {}
namespace SELSALIO.Common.LGV3D {} namespace SELSALIO.Common.Localize {} namespace SELSALIO.Common.Scene {} namespace SELSALIO.Common.Resource {}
namespace SELSALIO.Common.XML {} namespace SELSALIO.Common.Convention {} namespace SELSALIO.Common.Graphic {} namespace SELSALIO.Common.Logic {}
namespace SELSALIO.Common.Audio {} namespace SELSALIO.Common.Utils {} namespace SELSALIO.Common.Services {} namespace SELSALIO.Common.Service {}
namespace SELSALIO.Common.Authorization {} namespace SELSALIO.Common.Html {} namespace SELSALIO.Common.Data {} namespace SELSALIO.Common.Scripts {}
namespace SELSALIO.Structures {} namespace SELSALIO.Views.Bank {} namespace SELSALIO.Modals {} namespace SELSALIO.App {} namespace SELSALIO.Com {}
namespace SELSALIO.WS.JSONCalls {}
namespace SELSALIO.Game.Common.Player {} namespace SELSALIO.Game.Common.Messages {} namespace SELSALIO.Game.Common.Turn {}
namespace SELSALIO.Game.Common.Position {} namespace SELSALIO.Game.Common.Graphics {} namespace SELSALIO.Game.Nardi.Module {}
namespace SELSALIO.Game.Nardi.Dice {} namespace SELSALIO.Game.Nardi.Board {} namespace SELSALIO.Game.Durak.Data {}
namespace SELSALIO.Game.Board {} namespace SELSALIO.Game.Back {}
namespace LG {} namespace LG.Services {} namespace LG.Managers {} namespace LG.Storage {} namespace com.elrinex.lib {}
