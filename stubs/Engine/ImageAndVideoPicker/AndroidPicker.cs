// Stand-in for the ImageAndVideoPicker plugin's AndroidPicker: there is no gallery here; the "picked" image
// is the file named by the environment variable PICKER_IMAGE, or nothing when it is unset.
using System;
using System.IO;
using UnityEngine;

namespace ImageAndVideoPicker
{
	public static class AndroidPicker
	{
		private const string ImageVariable = "PICKER_IMAGE";

		/// <summary>Raises PickerEventListener.onImageLoad with the file's path and its texture; does nothing
		/// (as a cancelled pick) when PICKER_IMAGE is unset or names no file.</summary>
		public static void BrowseImage(bool cropping, int aspectX = 1, int aspectY = 1)
		{
			string path = Environment.GetEnvironmentVariable(ImageVariable);
			if (string.IsNullOrEmpty(path))
			{
				Debug.Log("Image picker stand-in: " + ImageVariable + " is not set, no image picked");
				return;
			}
			path = Path.GetFullPath(path);
			if (!File.Exists(path))
			{
				Debug.LogWarning("Image picker stand-in: " + path + " does not exist, no image picked");
				return;
			}
			Texture2D texture = new Texture2D(2, 2);
			if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(path)))
			{
				Debug.LogWarning("Image picker stand-in: " + path + " is not an image, no image picked");
				return;
			}
			PickerEventListener.RaiseImageLoad(path, texture, ImageOrientation.NORMAL);
		}
	}
}
