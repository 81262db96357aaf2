/*
 * Options table for a reseller's service bundle. It takes its service name, version and component
 * names from the reseller-specific service data and localizes the names through _. When it is
 * built as editable, component rows are made selectable, while title rows never are.
 */
using Minonex.Lib.UI;
using Minonex.Lib.UI.GridTable;
using Minonex.CP.ispadmin;
using Minonex.WVH;
using Minonex.CP.services;
using Minonex.CP.Lib;

namespace Minonex.CP.common
{
  public class ResellerServiceInfoOptionsTable : Minonex.CP.common.GenericServiceOptionsTable
  {
    /// <summary>
    /// Stays false when the one-argument constructor is used, so that table is read-only.
    /// </summary>
    bool _isEditable;
	
    public ResellerServiceInfoOptionsTable(ResellerServiceInfo sinfo) : base((Minonex.WVH.ResellerServiceInfo)sinfo)
    {
    }

    public ResellerServiceInfoOptionsTable(ResellerServiceInfo sinfo, bool isEditable) : base(sinfo)
    {
      _isEditable = isEditable;
    }

    /// <summary>
    /// Null if the base bundle is not a ResellerServiceInfo.
    /// </summary>
    protected ResellerServiceInfo ResellerServiceInfo
    {
      get
      {
        return base.ComponentBundle as ResellerServiceInfo;
      }
    }

    protected override common.ServiceOptionsRow CreateServiceOptionsRow
	(string title, ServiceFrontendPlugin.ServiceComponentForm options, bool isComponent)
    {
      common.ServiceOptionsRow row = base.CreateServiceOptionsRow(title, options, isComponent);

      // Rows become selectable only when both flags are true, so service-level rows can never be
      // picked.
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
      return this._(ResellerServiceInfo.Service.ServiceDisplayName);
    }

    protected override string GetServiceVersion()
    {
      return ResellerServiceInfo.Service.ServiceVersion;
    }

    protected override string GetServiceComponentName(ComponentData svccomp)
    {
      // A component that is not ResellerServiceComponentData leaves this null, and reading
      // DisplayName then throws.
      ResellerServiceComponentData resSvcSvccomp = svccomp as ResellerServiceComponentData;
      return this._(resSvcSvccomp.DisplayName);
    }


  }
}
