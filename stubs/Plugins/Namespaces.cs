// Namespaces of outside packages that the game's files name in using directives only.
namespace hg.ApiWebKit.core { internal static class Namespace { } }
namespace hg.ApiWebKit.utils { internal static class Namespace { } }
namespace TabTaleUtil { internal static class Namespace { } }
namespace DG.Tweening { internal static class Namespace { } }
namespace TMPro { internal static class Namespace { } }
namespace Mono.Data.Sqlite { internal static class Namespace { } }
namespace tt_plugins { internal static class Namespace { } }
namespace tabtale { internal static class Namespace { } }
namespace Melrenia.VFX { internal static class Namespace { } }
namespace TabTale.Events { internal static class Namespace { } }
namespace TabTale.Services { internal static class Namespace { } }
namespace TabTale.Kit.Commands { internal static class Namespace { } }
namespace TabTale.StoreManagement { internal static class Namespace { } }
namespace TabTale.Plugins.Ads { internal static class Namespace { } }
namespace TabTale.Plugins.P31 { internal static class Namespace { } }
namespace TabTale.Plugins.P31.Iap { internal static class Namespace { } }
namespace strange.extensions.implicitBind { internal static class Namespace { } }
