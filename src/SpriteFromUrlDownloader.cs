/*
 * Shows a sprite fetched by URL through AssetManager on the attached Image. It falls back to the
 * Image's original sprite while the URL is empty or loading. The Image stays invisible until a
 * sprite is set and is then faded in. Setting URL can happen before Awake, so setup sits in a
 * run-once Initialize that both the setter and Awake call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SpriteFromUrlDownloader : MonoBehaviour
{
	private bool _nativeSize = false;

	private string _url;
    public string URL
    {
		get { return _url; }
        set
		{
            Initialize();

			if (!_isDestroyed && _url != value)
			{
                // Cancels callbacks still queued for the old URL; AssetManager finds them because
                // this component is the delegate's target.
                Singleton<AssetManager>.Instance.RemoveRequestForSpriteFromUrl(this);

				_url = value;

                UpdateSprite(_defaultSprite);

				if (!string.IsNullOrEmpty(_url))
				{
                    Singleton<AssetManager>.Instance.RequestSpriteFromUrlAsync(_url, UpdateSprite);
				}
			}
            else if (string.IsNullOrEmpty(_url))
			{
				UpdateSprite(_defaultSprite);
			}
		}
    }

    private Sprite _defaultSprite;
	private bool _isDestroyed = false;

	private Image _image;

    public void SetNativeSize(bool nativeSize)
    {
		_nativeSize = nativeSize;

        if (_image && _nativeSize)
        {
            _image.SetNativeSize();
        }
    }

    public void Awake()
    {
        Initialize();
        _image = GetComponent<Image>();
		_defaultSprite = GetComponent<Image>().sprite;

        Color oldColor = _image.color;
        _image.color = new Color(oldColor.r, oldColor.g, oldColor.b, 0);
    }

	public void Start()
	{
		if (!_isDestroyed)
		{
			if (string.IsNullOrEmpty(_url))
			{
				UpdateSprite(_defaultSprite);
			}
            else
            {
                // Reapplies whatever sprite is already set so that it fades in.
                UpdateSprite(_image.sprite);
            }
		}
	}

	public void OnDestroy()
	{
		_isDestroyed = true;

        // Drops pending callbacks so that AssetManager no longer invokes UpdateSprite on this
        // destroyed component.
        if (Singleton<AssetManager>.Instance != null)
		{
            Singleton<AssetManager>.Instance.RemoveRequestForSpriteFromUrl(this);
		}
	}

    private bool _initialized;

	private void Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;

            _image = GetComponent<Image>();
            _defaultSprite = GetComponent<Image>().sprite;

			Color oldColor = _image.color;
			_image.color = new Color(oldColor.r, oldColor.g, oldColor.b, 0);
		}
    }

    private void UpdateSprite(Sprite sprite)
    {
        if (_image)
		{
			_image.sprite = sprite;

			if (_nativeSize)
			{
				_image.SetNativeSize();
			}

			Color color = _image.color;

            // Stops a running fade so the alpha reset below isn't overwritten. A new sprite then
            // fades from 0 to 1 over 0.1 seconds.
            DG.Tweening.ShortcutExtensions.DOKill(_image);

			if (sprite == null)
			{
				_image.color = new Color(color.r, color.g, color.b, 0);
			}
			else
			{
				_image.color = new Color(color.r, color.g, color.b, 0);
                DG.Tweening.ShortcutExtensions46.DOFade(_image, 1f, 0.1f);
			}
		}
    }
}
