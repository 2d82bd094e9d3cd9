// The product's own namespaces that src/ imports. Their types are not part of this client; the
// classes that src/ needs from them live in the global namespace, so these stay empty.
namespace Core.Views { }
namespace Core.Views.Windows { }
namespace Core.Views.InputActionServices { }
namespace Core.Logger { }
namespace Core.ErrorCodes { }
namespace Core.AssetLoaderSystem { }
namespace CommonGame { }
namespace CommonGame.Messages.ClientGateway { }
namespace Messages { }
namespace Evrotia.AuthSystems.Helpers { }
namespace DormeRix.QuantumPokerMobile { }
namespace DormeRix.QuantumPokerMobile.Utils { }
namespace DormeRix.QuantumPokerMobile.Constants { }
namespace BaCon { }
