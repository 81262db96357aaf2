/*
 * Applies the operation's XML data to its target object through UpdateItems, after logging entry.
 */
namespace Minonex.WinPro.CLI
{
	public class OperationUpdateLicense : Operation
	{
		public OperationUpdateLicense()
		{
		}

		protected override void PerformOperationOnObject()
		{
			LocalLog.Log("Inside UpdateLicense PerformOperationOnObject");
			this.ObjectInstance.UpdateItems(this.XMLData);
		}
	}
}
