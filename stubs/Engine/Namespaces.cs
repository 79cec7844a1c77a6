// Stand-in for namespaces the game only imports (MiniJSON, Soomla.Store, Options, PurchaseTypes, QuickType, Calvavo)
namespace MiniJSON { internal static class NamespaceMarker { } }

namespace Soomla.Store { internal static class NamespaceMarker { } }

namespace Options { internal static class NamespaceMarker { } }

namespace PurchaseTypes { internal static class NamespaceMarker { } }

namespace QuickType { internal static class NamespaceMarker { } }

namespace Calvavo { internal static class NamespaceMarker { } }
