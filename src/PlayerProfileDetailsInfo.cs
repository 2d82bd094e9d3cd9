/*
 * Fills the player profile panel. Awake writes the cash-game stats, level, XP and buddy count at
 * once and subscribes to VIP updates. Start requests the avatar, nick and best hand, which arrive
 * through callbacks. OnVipStatusUpdate is called once from Awake with the current status, and
 * again on each VIP change until OnDestroy unsubscribes it.
 */
using UnityEngine;
using UnityEngine.UI;     
using DG.Tweening;

public class PlayerProfileDetailsInfo : MonoBehaviour
{
	[SerializeField] private SpriteFromUrlDownloader _avatarImage;
	[SerializeField] private TextScroller _nick;
	[SerializeField] private LocalizableText _level;
	[SerializeField] private LocalizableText _xpCounter;
	[SerializeField] private Slider _vipProgressSlider;
	[SerializeField] private Text _biggestBankroll;
	[SerializeField] private Text _highestStakesPlayed;
	[SerializeField] private Text _biggestPotWon;          
	[SerializeField] private Text _buddies;     
	[SerializeField] private Text _handsPlayed;     
	[SerializeField] private Text _gamechipsWon;          
	[SerializeField] private CardSetRenderer _bestHandCards;
	[SerializeField] private Text _vipLevel;
	[SerializeField] private Text _vipLevelProgress;
	[SerializeField] private Image _vipLevelIcon;
	[SerializeField] private Sprite[] _vipIcons;

	private void Awake()
	{
		VIPManager.Instance.OnVIPStatusUpdate += OnVipStatusUpdate;

		var playerStats = PlayerManager.Instance.PlayerStats;

		// Positive values go through FormatMoneyShort with the color and size tags; zero or less
		// shows "-" instead.
		_handsPlayed.text = playerStats.CashGamesPlayed.Value > 0 ? Utilities.FormatMoneyShort(playerStats.CashGamesPlayed.Value, "<color=#24CAD0FF><size=36>", "</size></color>") : "-";
		_biggestPotWon.text = playerStats.CashGamesBiggestPotWon.Value > 0 ? Utilities.FormatMoneyShort(playerStats.CashGamesBiggestPotWon.Value, "<color=#24CAD0FF><size=36>", "</size></color>") : "-";
		_gamechipsWon.text = playerStats.CashGamesMoneyWon.Value > 0 ? Utilities.FormatMoneyShort(playerStats.CashGamesMoneyWon.Value, "<color=#24CAD0FF><size=36>", "</size></color>") : "-";
		_biggestBankroll.text = playerStats.BiggestBankroll.Value > 0 ? Utilities.FormatMoneyShort(playerStats.BiggestBankroll.Value, "<color=#24CAD0FF><size=36>", "</size></color>") : "-";
		// The stored stake is the big blind and the small blind is taken as half, so 200 prints as
		// 100/200, with each part formatted on its own.
		_highestStakesPlayed.text = playerStats.CashGamesBiggestStakeBB.Value > 0 ? Utilities.FormatMoneyShort(playerStats.CashGamesBiggestStakeBB.Value / 2, "<color=#24CAD0FF><size=36>", "</size></color>") + "/" + Utilities.FormatMoneyShort(playerStats.CashGamesBiggestStakeBB.Value, "<color=#24CAD0FF><size=36>", "</size></color>") : "-";
		_level.SetParameter(1, PlayerManager.Instance.PlayerInfo.Level.Value.ToString());
		_xpCounter.SetParameter(1, Utilities.FormatMoneyShort(PlayerManager.Instance.PlayerInfo.XPPoints.Value, "<color=#24CAD0FF><size=26>", "</size></color>"));
		_buddies.text = BuddiesManager.Instance.BuddiesList.Count.ToString();

		OnVipStatusUpdate(VIPManager.Instance.VipStatus);
	}

	private void Start()
	{
		UpdateProfileData();
	}

	private void OnDestroy()
	{
		// The check skips unsubscribing when VIPManager.Instance is null during teardown.
		if (VIPManager.Instance != null)
		{
			VIPManager.Instance.OnVIPStatusUpdate -= OnVipStatusUpdate;
		}
	}

	private void OnVipStatusUpdate(VIPProgramInfo info)
	{
		if (info != null)
		{
			bool isMaxVip = VIPManager.Instance.IsCompleted();

			// Progress is Points divided by PointRequired as floats, so 150 of 600 gives 0.25; at
			// the top level the bar is full and the text shows MAX.
			_vipProgressSlider.value = isMaxVip ? 1 : (float)info.Points / (float)info.PointRequired;
			// CurrentLevel counts from 0, so level 0 displays as "VIP 1" and picks _vipIcons[0];
			// the array needs an entry for every level.
			_vipLevel.text = "VIP " + (info.CurrentLevel + 1);
			_vipLevelIcon.sprite = _vipIcons[info.CurrentLevel];

			_vipLevelProgress.text = isMaxVip ? "MAX" : "<color=#FEE077FF>" + info.Points + "</color>/" + info.PointRequired;
		}
	}

	private void UpdateProfileData()
	{
		PlayerManager.Instance.RequestBasicPlayerInfoAsync(PlayerManager.Instance.OurPlayerID.Value, delegate(BasicPlayerInfo info)
		{
			_avatarImage.URL = info.AvatarURL;
			_nick.Text = info.Nick;
		});

		PlayerManager.Instance.RequestBasicPlayerResultsAsync(PlayerManager.Instance.OurPlayerID.Value, delegate(BasicPlayersResults results)
		{
			// BestHand is parsed as two-character card codes; an empty or odd-length string gives
			// an empty set.
			_bestHandCards.CardSet = new CardSet(results.BestHand);
		});
	}
}
