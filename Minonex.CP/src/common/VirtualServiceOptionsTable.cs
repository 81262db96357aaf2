/*
 * Options table for a virtual service bundle. Its name, version and component names come from the
 * VirtualService data, and the names are localized through _. When the table is built as editable,
 * component rows are made selectable.
 */
using Minonex.Lib.UI;
using Minonex.Lib.UI.GridTable;
using Minonex.CP.ispadmin;
using Minonex.WVH;
using Minonex.CP.services;
using Minonex.CP.Lib;

namespace Minonex.CP.common
{
  public class VirtualServiceOptionsTable : Minonex.CP.common.GenericServiceOptionsTable
  {
    protected bool _isEditable;

    /// <summary>
    /// Chains to the two-argument constructor with false, so this table is read-only.
    /// </summary>
    public VirtualServiceOptionsTable(VirtualServiceInfo vsinfo) : this(vsinfo, false)
    {
    }

    public VirtualServiceOptionsTable(VirtualServiceInfo vsinfo, bool isEditable)
      : base(vsinfo)
    {
      _isEditable = isEditable;
    }

    /// <summary>
    /// Null if the base bundle is not a VirtualServiceInfo.
    /// </summary>
    protected VirtualServiceInfo VirtualServiceInfo
    {
      get
      {
        return base.ComponentBundle as VirtualServiceInfo;
      }
    }

    protected override common.ServiceOptionsRow CreateServiceOptionsRow(string title, ServiceFrontendPlugin.ServiceComponentForm options, bool isComponent)
    {
      common.ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);

      // Rows are made selectable only when the table is editable and the row is a component, so
      // the service title row stays fixed.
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
      return this._(VirtualServiceInfo.VirtualService.ServiceDisplayName);
    }

    protected override string GetServiceVersion()
    {
      return VirtualServiceInfo.VirtualService.ServiceVersion;
    }

    protected override string GetServiceComponentName(ComponentData svccomp)
    {
      // A component of any other type leaves this null, and reading DisplayName then throws.
      VirtualServiceComponentData virtualSvcSvccomp = svccomp as VirtualServiceComponentData;
      return this._(virtualSvcSvccomp.DisplayName);
    }


  }
}
