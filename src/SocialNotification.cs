using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
//	Уведомление, приходящее в результате социальных действий игроков - лайки, жалобы, вызовы в игру, просьбы
//	о дружбе.
/// </summary>
public class SocialNotification : BaseNotification
{
	[SerializeField] SpriteFromUrlDownloader	_avatar;		/// <summary>
																/// Аватар, для которого сгенерировано уведомление.
																/// </summary>
	[SerializeField] Image						_systemIcon;	/// <summary>
                                                                /// Если уведомление не привязано к аватару,
                                                                /// изображение брается из этого объекта.
                                                                /// </summary>
	[SerializeField] LocalizableText			_descriptionText;	/// <summary>
                                                                    /// Текст уведомления.
                                                                    /// </summary>

    public Action DashboardAction;                              /// <summary>
                                                                /// Если уведомление нажато на экране Dashboard, выполняется это действие.
                                                                /// </summary>
    public Action TableAction;                                  /// <summary>
                                                                /// Если уведомление нажато на игровом столе, выполняется это действие.
                                                                /// </summary>
    public Action CloseAction;

	/// <summary>
	/// Устанавливает текст уведомления.
	/// </summary>
	/// <param name="headerIds">Идентификатор заголовка.</param>
	/// <param name="descriptionIds">Идентификатор описания.</param>
	/// <param name="descriptionParameter">Параметр описания.</param>
	public void SetText(string headerIds, string descriptionIds, string descriptionParameter)
	{
		// Parameter slots are shared with the timer (slot 1) and with the header or nick (slot 2),
		// so slot 0 is reserved for the description parameter.
		_descriptionText.IDS = descriptionIds;
		_descriptionText.SetParameter(0, descriptionParameter);

        // When no description id is given, the text object is hidden, and the header and timer
        // that sit in its parameters are hidden with it.
        _descriptionText.gameObject.SetActive(!string.IsNullOrEmpty(descriptionIds));

        // This header can later be replaced by the player's nick once SetPlayerId's request
        // completes, because both write to slot 2.
        _descriptionText.SetParameter(2, "<b><color=#D3F8FFFF>" + headerIds + "</color></b>");
	}

	/// <summary>
	/// Устанавливает уведомлению идентификатор игрока.
	/// Изображения в нем должно быть отображать аватар этого игрока.
	/// </summary>
	/// <param name="playerId">Идентификатор игрока.</param>
	public void SetPlayerId(int playerId)
	{
        // The avatar is shown at once, and its URL is filled in only when the asynchronous player
        // info arrives.
        _systemIcon.gameObject.SetActive(false);
        _avatar.gameObject.SetActive(true);
		Singleton<PlayerManager>.Instance.RequestBasicPlayerInfoAsync(playerId, info => 
		{
			_avatar.URL = info.AvatarURL;
			_descriptionText.SetParameter(2, "<b><color=#D3F8FFFF>" + info.Nick + "</color></b>");
		});
	}

    public override void CloseNotification()
    {
        // The base close runs first, and CloseAction runs after it.
        base.CloseNotification();

        if (CloseAction != null)
            CloseAction();
    }

	public override void Action()
	{				
		// Removing the notification from the manager before running the context action means an
		// action that adds a new notification of the same kind is checked against an older
		// duplicate, if any is left.
		base.Action();

		//Социальные уведомления при нажатии удаляются
		Singleton<NotificationsManager>.Instance.CloseNotification(this);

        //Если нажатие было на экране Dashboard
        if (Singleton<WindowsManager>.Instance.GetCurrentContextID() == "CONTEXT_DASHBOARD")
        {
            if (DashboardAction != null)
                DashboardAction();
        }
        //Если нажатие было на игровом столе
        else
        {
            if (TableAction != null)
                TableAction();
        }
	}

	protected override void UpdateTimer(long serverTime)
	{		
		// Both values are server timestamps in the same unit, and delta is the time that remains.
		long delta = _lifeTimestamp - serverTime;

		// Once the time runs out the notification closes itself; zero counts as expired.
		if (delta > 0)
			_descriptionText.SetParameter(1, "<b><color=#D3F8FFFF>(" + TimeUtils.ConvertTimestampToSignificantParts(delta) + ")</color></b>");
		else
			CloseNotification();
	}
}
