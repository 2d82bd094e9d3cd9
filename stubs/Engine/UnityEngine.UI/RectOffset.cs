// Stand-in for Unity's UnityEngine.RectOffset (used by the UI layout groups): padding on the four sides.
namespace UnityEngine
{
	public class RectOffset
	{
		private int _left;
		private int _right;
		private int _top;
		private int _bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			_left = left;
			_right = right;
			_top = top;
			_bottom = bottom;
		}

		public int left
		{
			get { return _left; }
			set { _left = value; }
		}
	}
}
