/*
 * Handles one seat's cloud chat UI: a panel of message buttons, and a bubble that shows a received
 * message with the sender's avatar. A button press raises OnSendChatMessage with that button's
 * message type. ShowPanel and HidePanel fade a canvas group over FADE_DURATION. The object is
 * activated before a fade in and deactivated after a fade out. A shown message hides itself after
 * five seconds unless a newer message restarts the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerCloudChatView : MonoBehaviour
{
    private const float FADE_DURATION = 0.2f;

    [SerializeField]
    private ChatButton[] _cloudChatButtons;
    [SerializeField]
    private SpriteFromUrlDownloader _avatar;

    [SerializeField]
    private GameObject _avatarPanel;
    [SerializeField]
    private LocalizableText _chatMessageText;
    [SerializeField]
    private CanvasGroup _cloudChatMessage;

    [SerializeField]
    private CanvasGroup _cloudChatPanel;

    [System.Serializable]
    public struct ChatButton
    {
        public Button Button;
        public CloudChatMessage MessageType;
    }

    public delegate void SendChatMessage(CloudChatMessage messageType);

    public SendChatMessage OnSendChatMessage;

    Tween _hideMessageDelayCall;

    protected void Start()
    {
        for (int i = 0; i < _cloudChatButtons.Length; i++)
        {
            // Copied to a local so each listener captures its own button's type instead of the
            // shared loop index.
            CloudChatMessage messageType = _cloudChatButtons[i].MessageType;
            _cloudChatButtons[i].Button.onClick.AddListener(() =>
            {
                if (OnSendChatMessage != null)
                    OnSendChatMessage(messageType);
            });
        }

        // Both start hidden. ShowPanel resets the alpha to 0 before activating them again.
        _cloudChatPanel.gameObject.SetActive(false);
        _cloudChatMessage.gameObject.SetActive(false);
    }

    public void ShowSendedMessage(int playerId, string message, bool globalMessage)
    {
        // Cancels the previous auto-hide so an earlier timer cannot close a newer message.
        if (_hideMessageDelayCall != null)
            _hideMessageDelayCall.Kill();

        if (!string.IsNullOrEmpty(message))
        {
            ShowPanel(_cloudChatMessage);

            _cloudChatMessage.gameObject.SetActive(!string.IsNullOrEmpty(message));
            _avatarPanel.SetActive(!globalMessage);
            _chatMessageText.IDS = message;

            // The avatar URL is set only when the async lookup calls back, after the text is
            // already shown.
            Singleton<PlayerManager>.Instance.RequestBasicPlayerInfoAsync(playerId, (info) =>
            {
                _avatar.URL = info.AvatarURL;
            });

            _hideMessageDelayCall = DOVirtual.DelayedCall(5.0f, () =>
            {
                HidePanel(_cloudChatMessage);
            });
        }
        else
        {
            // A null or empty message fades the bubble out instead of showing it.
            HidePanel(_cloudChatMessage);
        }
    }

    public void ActivePanel(bool value)
    {
        if (value)
            ShowPanel(_cloudChatPanel);
        else
            HidePanel(_cloudChatPanel);
    }

    /// <summary>
    /// DOKill stops any running fade first. The object is deactivated only once the fade to 0
    /// completes.
    /// </summary>
    private void HidePanel(CanvasGroup canvasGroup)
    {
        canvasGroup.DOKill();
        canvasGroup.DOFade(0.0f, FADE_DURATION).OnComplete(() =>
        {
            canvasGroup.gameObject.SetActive(false);
        });
    }

    private void ShowPanel(CanvasGroup canvasGroup)
    {
        canvasGroup.DOKill();
        canvasGroup.alpha = 0.0f;
        canvasGroup.gameObject.SetActive(true);
        canvasGroup.DOFade(1.0f, FADE_DURATION);
    }
}
