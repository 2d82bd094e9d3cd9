/*
 * Defines the JSON shape of a server promotion and of its payload, mapped through Newtonsoft.Json
 * property names. It also holds the string constants that name actions, shop items and locations.
 * Banner is excluded from JSON and is filled in later from the downloaded XML.
 */
using Newtonsoft.Json;

public class PromotionInfo
{
	public const string ACTION_DISPLAY_MESSAGE = "DISPLAY_MESSAGE";
	public const string ACTION_ADD_ITEM = "ADD_ITEM";
	public const string ACTION_BUY_ITEM = "BUY_ITEM";
	public const string ACTION_OPEN_SHOP = "OPEN_SHOP";
	public const string ACTION_OPEN_URL = "OPEN_URL";
	public const string ACTION_OPEN_LOCATION = "OPEN_LOCATION";

	public const string ITEM_GAME_CHIPS = "GAME_CHIPS";
	public const string ITEM_GIFT_POINTS = "GIFT_POINTS";

	public const string LOCATION_SHOP_GAMECHIPS = "OPEN_SHOP_GAMECHIPS";
	public const string LOCATION_SHOP_GOLD = "OPEN_SHOP_GOLD";
	public const string LOCATION_TOURNAMENTS = "OPEN_TOURNAMENTS";
	public const string LOCATION_VIP_STATUS = "OPEN_VIP_STATUS";
	public const string LOCATION_VIP_BENEFITS = "OPEN_VIP_BENEFITS";
	public const string LOCATION_COLLECTIONS = "OPEN_VIP_COLLECTIONS";
	public const string OPEN_JACKPOT_ARENA_BRONZE = "OPEN_JACKPOT_ARENA_BRONZE";
	public const string OPEN_JACKPOT_ARENA_SILVER = "OPEN_JACKPOT_ARENA_SILVER";
	public const string OPEN_JACKPOT_ARENA_GOLDEN = "OPEN_JACKPOT_ARENA_GOLDEN";
	public const string OPEN_TABLES = "OPEN_TABLES";

	[JsonProperty(PropertyName = "banner_url")]
	public string BannerUrl;

	[JsonIgnore]
	public BannerData Banner;

	[JsonProperty(PropertyName = "action_type")]
	public string Action;

	[JsonProperty(PropertyName = "item", NullValueHandling = NullValueHandling.Ignore)]
	public string Item;

	[JsonProperty(PropertyName = "payload")]
	public PromotionInfoPayload Payload;

	[JsonProperty(PropertyName = "promotion_id")]
	public int PromotionId;

	/// <summary>
	/// Ignoring null lets a JSON null end_timestamp leave the field at 0 instead of failing to
	/// convert to long.
	/// </summary>
	[JsonProperty(PropertyName = "end_timestamp", NullValueHandling = NullValueHandling.Ignore)]
	public long EndTimestamp;
}

public class PromotionInfoPayload
{
	/// <summary>
	/// view_type is read as the PromotionType enum, and CrmService checks it for FIRST_TIME_OFFER
	/// before anything else.
	/// </summary>
	[JsonProperty(PropertyName = "view_type", NullValueHandling = NullValueHandling.Ignore)]
	public PromotionType PromotionType;

	[JsonProperty(PropertyName = "location", NullValueHandling = NullValueHandling.Ignore)]
	public string Location;

	/// <summary>
	/// This is an untyped object because it holds either a tournament id or a collection name,
	/// depending on Location; CrmManager converts it when the action runs.
	/// </summary>
	[JsonProperty(PropertyName = "location_details", NullValueHandling = NullValueHandling.Ignore)]
	public object LocationDetails;

	[JsonProperty(PropertyName = "follow_up_action", NullValueHandling = NullValueHandling.Ignore)]
	public string FollowUpAction;

	[JsonProperty(PropertyName = "autoclaim", NullValueHandling = NullValueHandling.Ignore)]
	public bool Autoclaim;

	[JsonProperty(PropertyName = "analytic_name", NullValueHandling = NullValueHandling.Ignore)]
	public string AnalyticName = "crm_unity3d_mobile";

	/// <summary>
	/// The field starts as true, so a promotion is claimed and removed after its button is pressed
	/// unless the JSON sets claim to false; a null or missing key keeps true.
	/// </summary>
	[JsonProperty(PropertyName = "claim", NullValueHandling = NullValueHandling.Ignore)]
	public bool Claim = true;
}
