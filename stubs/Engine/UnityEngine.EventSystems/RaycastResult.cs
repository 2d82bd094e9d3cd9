// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult: one object hit by a pointer raycast.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
