// Stand-in for Unity's UnityEngine.RectTransformUtility and ICanvasRaycastFilter: screen point to rectangle
// local point, with the canvas as large as the screen.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen point minus the rectangle's position (screen origin at the lower left, the rectangle's
        /// position taken from its transform's position); always true, the point lies on the canvas plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 p = rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            return true;
        }
    }
}
