// Stand-in for namespaces that the scripts import and use nothing from (SRP Core, Playables, Serialization, WSA, VirtualTexturing).
namespace UnityEngine.Rendering.UI { internal static class Namespace { } }
namespace UnityEngine.Rendering.VirtualTexturing { internal static class Namespace { } }
namespace UnityEngine.Serialization { internal static class Namespace { } }
namespace UnityEngine.Playables { internal static class Namespace { } }
namespace UnityEngine.WSA { internal static class Namespace { } }
