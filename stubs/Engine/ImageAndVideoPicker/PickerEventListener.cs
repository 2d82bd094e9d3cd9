// Stand-in for the ImageAndVideoPicker plugin's PickerEventListener: the event raised with a picked image.
using UnityEngine;

namespace ImageAndVideoPicker
{
	public delegate void ImageLoad(string imgPath, Texture2D tex, ImageOrientation imgOrientation);

	public static class PickerEventListener
	{
		public static event ImageLoad onImageLoad;

		internal static void RaiseImageLoad(string imgPath, Texture2D tex, ImageOrientation imgOrientation)
		{
			ImageLoad handler = onImageLoad;
			if (handler != null)
			{
				handler(imgPath, tex, imgOrientation);
			}
		}
	}
}
