/*
 * Serializable record of the default quota value for one quota type within a quota group.
 */
using System;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	[Serializable]
	public class QuotaObject
	{
		public double Default;
		public string QuotaGroupId;
		public string QuotaTypeId;
		public QuotaObject(string quotaGroupId, string quotaTypeId, double def)
		{	
			this.QuotaGroupId = quotaGroupId;
			this.QuotaTypeId = quotaTypeId;
			this.Default = def;
		}
	}
}
