/*
 * Serializable trigger events raised around reseller and organization provisioning and deletion.
 * Each event can be built either from a name, which is passed to TriggerEvent, or from the data it
 * carries. The data constructors call the base without a name, and the name constructors leave the
 * carried data null. Pre-provision reseller events carry CreateResellerInfo. Reseller delete
 * events carry ResellerData. Organization events share the single SiteData field held in OrgEvent.
 * PostProvisionResellerEvent carries no data.
 */
using System;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.Backend;

namespace Minonex.ProvEngine
{
	[Serializable]
	public class ResellerEvent : TriggerEvent
	{
		public ResellerEvent()
		{

		}

		public ResellerEvent(string name):base(name)
		{

		}
	}

	[Serializable]
	public class PreProvisionResellerEvent: ResellerEvent
	{
		private CreateResellerInfo _createResellerInfo;

		public PreProvisionResellerEvent(string name): base(name)
		{

		}

		/// <summary>
		/// Implicitly calls the parameterless ResellerEvent constructor, so no name is given to the
		/// base.
		/// </summary>
		public PreProvisionResellerEvent(CreateResellerInfo createResellerInfo)
		{
			_createResellerInfo = createResellerInfo;
		}

		public CreateResellerInfo CreateResellerInfo
		{
			get { return _createResellerInfo; }
		}
	}

	[Serializable]
	public class PostProvisionResellerEvent: ResellerEvent
	{
		public PostProvisionResellerEvent(string name): base(name)
		{

		}
	}

	[Serializable]
	public class PreDeleteResellerEvent: ResellerEvent
	{
		private ResellerData resellerData;

		public PreDeleteResellerEvent(string name): base(name)
		{

		}

		/// <summary>
		/// Built this way, the event has no name passed to the base. Built from a name,
		/// ResellerData stays null.
		/// </summary>
		public PreDeleteResellerEvent(ResellerData data)
		{
			resellerData = data;
		}

		public ResellerData ResellerData
		{
			get { return resellerData; }
		}
	}

	[Serializable]
	public class PostDeleteResellerEvent: ResellerEvent
	{
		private ResellerData resellerData;
		public PostDeleteResellerEvent(string name): base(name)
		{

		}
		public PostDeleteResellerEvent(ResellerData data)
		{
			resellerData = data;
		}

		public ResellerData ResellerData
		{
			get { return resellerData; }
		}
	}

	#region OrgEvents

	[Serializable]
	public class OrgEvent: TriggerEvent
	{
		/// <summary>
		/// Shared by every organization event subclass, and null when the event was built from a
		/// name.
		/// </summary>
		private SiteData org;
		
		public OrgEvent(string name): base(name)
		{

		}

		/// <summary>
		/// Calls TriggerEvent's parameterless constructor, so the event carries data but no name.
		/// </summary>
		public OrgEvent(SiteData data)
		{
			org = data;
		}

		public SiteData Organization
		{
			get { return org; }
		}
	}

	[Serializable]
	public class PreProvisionOrgEvent: OrgEvent
	{
		public PreProvisionOrgEvent(string name): base(name)
		{

		}

		public PreProvisionOrgEvent(SiteData siteData) : base(siteData)
		{

		}
	}

	[Serializable]
	public class PostProvisionOrgEvent: OrgEvent
	{
		public PostProvisionOrgEvent(string name): base(name)
		{

		}

		public PostProvisionOrgEvent(SiteData siteData) : base(siteData)
		{

		}
	}

	[Serializable]
	public class PreDeleteOrgEvent: OrgEvent
	{
		public PreDeleteOrgEvent(string name): base(name)
		{

		}

		public PreDeleteOrgEvent(SiteData siteData) : base(siteData)
		{

		}
	}

	#endregion
}
