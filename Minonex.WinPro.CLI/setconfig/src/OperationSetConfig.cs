
/*
 * Provisions the operation's object instance with its XML data, logging entry first, as this
 * operation's per-object step.
 */
namespace Minonex.WinPro.CLI
{
    public class OperationSetConfig : Operation
    {
        public OperationSetConfig()
        {
        }

        protected override void PerformOperationOnObject()
        {
            LocalLog.Log("Inside SetConfig PerformOperationOnObject");
            ObjectInstance.Provision(XMLData);
        }
    }
}
