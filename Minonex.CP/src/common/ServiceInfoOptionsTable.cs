/*
 * Options table for a plain service bundle that can be made editable. It takes the service name,
 * version and component names from ServiceInfo data and localizes the names through _. In editable
 * mode the component rows become selectable.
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
  public class ServiceInfoOptionsTable : Minonex.CP.common.GenericServiceOptionsTable
  {
    /// <summary>
    /// Protected, so derived tables can read the mode. It defaults to false through the
    /// one-argument constructor.
    /// </summary>
    protected bool _isEditable;

    public ServiceInfoOptionsTable(ServiceInfo sinfo) : this(sinfo, false)
    {
    }

    public ServiceInfoOptionsTable(ServiceInfo sinfo, bool isEditable)
      : base(sinfo)
    {
      _isEditable = isEditable;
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
      common.ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);

      // Only component rows become selectable, and only when the table is editable.
      if (_isEditable)
      {
        if (isComponent)
        {
          row.IsSelectable = true;
        }
      }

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
