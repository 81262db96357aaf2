/*
 * Read-only options table for a plain service bundle. It takes the service name, version and
 * component names from ServiceInfo data and localizes the names through _. Rows are returned
 * exactly as the base table builds them.
 */
using System;

using Minonex.Lib.UI;
using Minonex.Lib.UI.GridTable;
using Minonex.CP.ispadmin;
using Minonex.WVH;
using Minonex.CP.services;
using Minonex.CP.Lib;

namespace Minonex.CP.common
{
  public class ServiceComponentInstancesOptionsTable : Minonex.CP.common.GenericServiceOptionsTable
  {
    public ServiceComponentInstancesOptionsTable(ServiceInfo sinfo)
      : base(sinfo)
    {
    }

    /// <summary>
    /// Null if the base bundle is not a ServiceInfo.
    /// </summary>
    protected ServiceInfo ServiceInfo
    {
      get
      {
        return base.ComponentBundle as ServiceInfo;
      }
    }

    protected override common.ServiceOptionsRow CreateServiceOptionsRow
	(string title, ServiceFrontendPlugin.ServiceComponentForm options, bool isComponent)
    {
      // No selectability is set here, so rows keep whatever the base gives them.
      common.ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);

      return row;
    }

    protected override string GetServiceName()
    {
      return this._(ServiceInfo.Service.DisplayName);
    }

    protected override string GetServiceVersion()
    {
      return ServiceInfo.Service.Version;
    }

    protected override string GetServiceComponentName(ComponentData svccomp)
    {
      // Throws on DisplayName if the component is not ServiceComponentData.
      ServiceComponentData sSvcSvccomp = svccomp as ServiceComponentData;
      return this._(sSvcSvccomp.DisplayName);
    }


  }
}
