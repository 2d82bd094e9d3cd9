/*
 * Abstract base for settings pages that place SettingButton prefabs on six anchor transforms.
 * Subclasses create their buttons in InitializeContent, which Start calls before the base View's
 * Start.
 */
using UnityEngine;

	public abstract class SettingViewPageBase<TModel, TController> : View<TModel, TController> where TModel : Model where TController : Controller<TModel>
	{
		#region Inspector Variables

		[SerializeField]
		protected SettingButton					_settingButtonPrefab							= null;
		[SerializeField]
		protected Transform						_anchor1										= null;
		[SerializeField]
		protected Transform						_anchor2										= null;
		[SerializeField]
		protected Transform						_anchor3										= null;
		[SerializeField]
		protected Transform						_anchor4										= null;
		[SerializeField]
		protected Transform						_anchor5										= null;
		[SerializeField]
		protected Transform						_anchor6										= null;

		#endregion

		#region Unity API

		protected override void Start()
		{
			// Content is built first, so the buttons already exist by the time the base Start
			// runs.
			InitializeContent();

			base.Start();
		}

		#endregion


		#region Protected Methods
		
		protected abstract void InitializeContent();

		#endregion
	}
