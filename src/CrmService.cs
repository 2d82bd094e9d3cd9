/*
 * Requests the player's promotions from the server and parses the JSON answer into PromotionInfo
 * records. First-time offers go to SpecialOfferManager, and autoclaim promotions are confirmed at
 * once. Every other promotion has its banner XML downloaded. Once that XML parses, the banner is
 * attached and OnPromotionInfoFullDataReceived is raised, which CrmManager listens to. Initialize
 * must run before RequestPromotionStatus so the payload carries the timezone.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

public class CrmService : Singleton<CrmService>
{
	public delegate void PromotionInfoFullDataReceived(PromotionInfo promotionInfo);

	public PromotionInfoFullDataReceived OnPromotionInfoFullDataReceived;

	private PromotionStatusPayload _defaultPayload;

	public void Initialize()
	{
		var timezone = TimeUtils.GetTimeZone();

		_defaultPayload = new PromotionStatusPayload();
		_defaultPayload.timezone = timezone;
	}

	public void RequestPromotionStatus()
	{
		ConnectionManager.Instance.VirtualLobbyConnection.SendGameLogicMessage("crm_promotion_info_request", JsonConvert.SerializeObject(_defaultPayload));
	}

	public void Parse(string promotionInfoJson)
	{
		if (string.IsNullOrEmpty(promotionInfoJson))
			return;

		try
		{
			// An exception anywhere, such as a missing payload, stops the loop, so later entries
			// are not handled and only the raw JSON is logged.
			var promotionInfos = JsonConvert.DeserializeObject<PromotionInfo[]>(promotionInfoJson);

			if (promotionInfos != null)
			{
				foreach (var promotionInfo in promotionInfos)
				{
					if (promotionInfo.Payload.PromotionType == PromotionType.FIRST_TIME_OFFER)
					{
						SpecialOfferManager.Instance.ActivateFirstTimeOfferCRM(promotionInfo.PromotionId);
					}
					else if (promotionInfo.Payload.Autoclaim)
					{
						CrmManager.Instance.ConfirmClaim(promotionInfo.PromotionId);
					}
					else
					{
						DataFeedDownloader.Instance.RequestFeedDataAsync(promotionInfo.BannerUrl, delegate(string bannerData) { OnBannerDataRequestCompleted(promotionInfo, bannerData); });
					}
				}
			}
		}
		catch (Exception)
		{
			UnityEngine.Debug.LogWarning("PromotionInfoJson: " + promotionInfoJson);
		}
	}

	private void OnBannerDataRequestCompleted(PromotionInfo promotionInfo, string bannerXml)
	{
		// With no subscriber, the banner is not parsed at all and the promotion is dropped.
		if (null != OnPromotionInfoFullDataReceived)
		{
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;

				// Text before the first '<' is cut away before the XML reader sees it; with no
				// '<', IndexOf gives -1 and Remove throws, which the catch logs.
				int overviewBannerXmlStart = bannerXml.IndexOf('<');
				string bannerXmlNoSpaces = bannerXml.Remove(0, overviewBannerXmlStart);

				using (StringReader sr = new StringReader(bannerXmlNoSpaces))
				{
					using (var reader = XmlReader.Create(sr, settings))
					{
						XDocument doc = XDocument.Load(reader);
						XElement bodyNode = doc.Element("body");
						if (null != bodyNode)
						{
							promotionInfo.Banner = new BannerData();
							promotionInfo.Banner.Deserialize(bodyNode);

							OnPromotionInfoFullDataReceived(promotionInfo);
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.Log(ex.ToString());
			}
		}
	}

	public class PromotionStatusPayload
	{
		public bool include_drafts;
		public string timezone;
	}
}
