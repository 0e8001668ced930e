// Namespaces of outside packages that the game's files name in using directives only.
namespace hg.ApiWebKit.core { internal static class Namespace { } }
namespace hg.ApiWebKit.utils { internal static class Namespace { } }
namespace TabTaleUtil { internal static class Namespace { } }
