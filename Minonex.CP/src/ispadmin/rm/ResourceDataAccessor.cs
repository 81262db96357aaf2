/*
 * Wraps a resource manager ResourceData record with string properties for display and editing.
 * Reads and writes go straight through to Source. Config is created on first use, so Description
 * and ISAIPAddress can be set even when the record had no config. State is worked out from the
 * record's child and allocation fields, and StateString turns it into localized text.
 */
using Minonex.ResourceManager;

using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.ispadmin.rm
{
  public class ResourceDataAccessor : IGlobalization
  {
    public enum ResourceState
    {
      Free,
      Shared,
      Dedicated
    }

    /// <summary>
    /// Public and shared by reference, so changes made through the properties land on the caller's
    /// record.
    /// </summary>
    public ResourceData Source;

    public ResourceDataAccessor(ResourceData rdata)
    {
      Source = rdata;
    }

    public int ResourceID
    {
      get { return (int)Source.id; }
    }

    public string ResourceName
    {
      get { return Source.name; }
      set { Source.name = value; }
    }

    public string WarningLevel
    {
      // A missing level and a level of 0 both show as empty, so 0 and 75.5 give "" and "75.5".
      get
      {
        if (Source.warningLevel != null)
        {
          string val = Source.warningLevel.ToString();
          if (val == "0")
          {
            return "";
          }
          return val;
        }
        return "";
      }
      set
      {
        // An empty entry clears the level; float.Parse throws on any other non-numeric string.
        if (string.IsNullOrEmpty(value))
        {
          Source.warningLevel = null;
          return;
        }
        Source.warningLevel = float.Parse(value);
      }
    }

    public string ServiceName
    {
      get
      {
        return (string)Source.quotaGroupData.description;
      }
    }
    
    public string Description
    {
      get
      {
        // A missing key gives "", while a stored value that is not a string gives null.
        if (Config.ContainsKey("Description"))
        {
          return Config["Description"] as string;
        }
        return "";
      }
      set
      {
        Config["Description"] = value;
      }
 

    }
    public string ISAIPAddress
    {
      get
      {
        if (Config.ContainsKey("ISAIPAddress"))
        {
          return Config["ISAIPAddress"] as string;
        }
        return "";
      }
      set
      {
        Config["ISAIPAddress"] = value;
      }
    }



    public EDictionary Config
    {
      get
      {
        // Creating the dictionary here attaches it to Source, so later writes are kept on the
        // record.
        if (Source.config == null)
        {
          Source.config = new EDictionary();
        }
        return Source.config;
      }
    }
    
    public string PoolID
    {
      get { return Source.poolData.id.ToString(); }
    }
    
    public string PoolName
    {
      get { return Source.poolData.name; }
    }

    public string Owner
    {
      get { return Source.childRoleName; }
    }
   
    public string StateString
    {
      get
      {
        // Each of the three states maps to a localized label. Any other enum value throws.
        switch (State)
        {
          case ResourceState.Dedicated:
            return _("MSGID_694");
          case ResourceState.Shared:
            return _("MSGID_385");
          case ResourceState.Free:
            return _("MSGID_144");
          default:
            throw new InternalErrorException(_("MSGID_387"));
        }
      }
    }

    public ResourceState State
    {
      get
      {
        // A child ID takes precedence, so a resource with a child and 3 allocations is Dedicated.
        // With no child and 3 allocations it is Shared, and with 0 it is Free.
        if (Source.childId != null)
        {
          return ResourceState.Dedicated;
        }
        if (((int)Source.numAllocations) != 0)
        {
          return ResourceState.Shared;
        }
        return ResourceState.Free;
      }
    }

    public string _(string str)
    {
      return GlobalStrings.GetString(str);
    }
  }
}
