/*
 * Lets the user pick an image from the Android gallery, shows it as the avatar, and uploads it.
 * Picker callbacks are received only while the component is enabled. Each picked image is reloaded
 * from its file, copied and scaled to fit 1024×1024, turned into a sprite that replaces the
 * previous one, then encoded to JPG and posted as base64 through a PhotoUploadFeed built from the
 * app start parameters.
 */
using System.IO;
using ImageAndVideoPicker;
using UnityEngine;
using UnityEngine.UI;

public class AvatarUploader : MonoBehaviour {

    private const int MAX_IMAGE_WIDTH = 1024;
    private const int MAX_IMAGE_HEIGHT = 1024;

    [SerializeField] private Button _avatarButton;
    [SerializeField] private Image _avatar;

    private Sprite _pickedAvatar;

    private void Awake() {
        _avatarButton.onClick.AddListener(LoadAvatar);
    }

    private void OnDestroy() {
        _avatarButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// The picker event is static, so it is unsubscribed on disable to avoid callbacks into a
    /// disabled or destroyed component.
    /// </summary>
    private void OnEnable() {
        PickerEventListener.onImageLoad += OnImageLoad;
    }

    private void OnDisable() {
        PickerEventListener.onImageLoad -= OnImageLoad;
    }

    private void LoadAvatar() {
        ImageAndVideoPicker.AndroidPicker.BrowseImage(true, 1, 1);
    }

    private void OnImageLoad(string imgPath, Texture2D tex, ImageOrientation imgOrientation) {

        // LoadImage resizes the texture to the decoded image's own dimensions, so the starting
        // size only matters until the file bytes are loaded.
        Texture2D texture = new Texture2D(tex.width, tex.height);
        ImageConversion.LoadImage(texture, System.IO.File.ReadAllBytes(imgPath));

        MobileStartParams startParams = Singleton<MobileAppParams>.Instance.GetStartParams();
        PhotoUploadFeed feed = new PhotoUploadFeed(startParams.XmlHost, startParams.GameNumber);

        // The scaled copy is independent of the loaded texture, so the original can be destroyed
        // right away.
        Texture2D scaledTexture = DuplicateTexture(texture);
        Destroy(texture);

        // The avatar picked before, with its texture, is replaced by this one.
        if (_pickedAvatar != null) {
            Destroy(_pickedAvatar.texture);
            Destroy(_pickedAvatar);
        }
        _pickedAvatar = Sprite.Create(scaledTexture, new Rect(0, 0, scaledTexture.width, scaledTexture.height), new Vector2(0.5f, 0.5f));
        _avatar.sprite = _pickedAvatar;

        // The upload uses the scaled texture at JPG quality 85 and keeps the picked file's base
        // name with a ".jpg" extension.
        byte[] bytes = scaledTexture.EncodeToJPG(85);
        string base64 = System.Convert.ToBase64String(bytes);

        feed.PostAsync(OnSuccess, OnError, Path.GetFileNameWithoutExtension(imgPath) + ".jpg", base64);
    }

    /// <summary>
    /// Both sides are scaled by the larger ratio so the aspect ratio is kept; for example 2048×1536
    /// gives ratios 2 and 1.5, so it becomes 1024×768, while images that already fit are left at
    /// their size.
    /// </summary>
    private Texture2D DuplicateTexture(Texture2D source) {

        float diffX = (float)source.width / MAX_IMAGE_WIDTH;
        float diffY = (float)source.height / MAX_IMAGE_HEIGHT;

        Texture2D newTexture = Instantiate(source);
        if (diffX > 1 || diffY > 1) {
            // Texture exceeds the maximum, scale features down
            float resizeScale = Mathf.Max(diffX, diffY);
            TextureScaler.Bilinear(newTexture, Mathf.FloorToInt(newTexture.width / resizeScale), Mathf.FloorToInt(newTexture.height / resizeScale));
        }

        return newTexture;
    }

    private void OnSuccess(string msg) {
        Debug.Log("SUCCES: " + msg);
    }

    private void OnError(string errorMsg) {
        Debug.Log("ERROR : " + errorMsg);
    }
}
