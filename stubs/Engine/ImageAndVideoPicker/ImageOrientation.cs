// Stand-in for the ImageAndVideoPicker plugin's ImageOrientation: how a picked image is turned.
namespace ImageAndVideoPicker
{
	public enum ImageOrientation
	{
		NORMAL
	}
}
