// Namespace shells for outside libraries that src/ names only in a `using` directive and uses nothing
// from: the dependency-injection library (Zenject), Unity's social platforms and assertion comparers, and
// the Facebook SDK root namespace (its Facebook.Unity types are stand-ins elsewhere). A namespace with no
// type is not written into the assembly, so each holds one internal marker type.
namespace Zenject
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.Assertions.Comparers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Facebook
{
	internal static class NamespaceMarker
	{
	}
}
