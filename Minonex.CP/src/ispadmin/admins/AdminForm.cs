using System.Collections;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.FormTable.Validation;
using Minonex.WVH;
using DataRow=System.Data.DataRow;
using Minonex.CP;
using Minonex.CP.ispadmin.rm;
using Minonex.CP.Lib;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.admins
{
  public class AdminForm : FormTable
  {		
    public void LoadForm()
    {
      SortedList ht = new SortedList();
      ht["Username"] = "";
      ht["Email"] = "";
      ht["FullName"] = "";
      // Defaults for a new admin: enabled, role 0, and empty password fields.
      ht["Enabled"] = true;
      ht["Role"] = 0;
      ht["Password"] = "";
      ht["Confirm"] = "";
      SetFormProperties( ht );
    }

    public void LoadForm(UserData info)
    {
      SortedList ht = new SortedList();
      ht["Username"] = info.UserName;
      ht["Email"] = info.Email;
      ht["FullName"] = info.FullName;
      ht["Enabled"] = info.Enabled;
      ht["Role"] = info.Role;
      // The password is never loaded back, so edit forms start with empty password fields.
      ht["Password"] = "";
      ht["Confirm"] = "";
      SetFormProperties(ht);
    }

    public UserData GetData()
    {
      UserData userData = new UserData();

      IDictionary props = GetFormProperties();
      userData.FullName = (string)props["FullName"];
      userData.UserName = (string)props["Username"];
      userData.Email = (string)props["Email"];

      // The password and Enabled are set only when adding, so an edit does not change them from
      // this form.
      if (Mode == FormTableMode.Add)
      {
        userData.Password = (string)props["Password"];
        userData.Enabled = true;
      }

      if (Globals.HasAdminRoles)
      {
        // Without admin roles, role 0 is forced regardless of what was posted.
        userData.Role = (int)(props["Role"]);
      }
      else
      {
        userData.Role = 0;
      }

      return userData;
    }
  }
}
