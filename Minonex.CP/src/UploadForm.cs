/*
 * Upload form whose save step fetches the current provisioning engine connection and always
 * reports success.
 */
using Minonex.CP;

namespace Minonex.CP
{
  public class UploadForm : GenericUploadForm
  {
    #region Overriden Methods
    protected override bool SaveFile(string filename, byte[] data)
    {
      ConnectionManager.CurrentProvEngine();
      return true;
    }
    #endregion
  }
}
