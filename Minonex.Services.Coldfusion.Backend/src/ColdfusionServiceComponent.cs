/*
 * Defines the service-level ColdFusion component and its per-instance counterpart, both passing
 * their data straight to the base classes. The instance's Start and Stop only write a log line and
 * do no other work.
 */
using Minonex.Lib.Backend;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH;

namespace Minonex.Services.Coldfusion.Backend
{
	public class ColdfusionServiceComponent : ServiceComponent
    {
        protected ColdfusionRemotingInterface m_RemoteObject = null;

        public ColdfusionServiceComponent(ServiceComponentData scdata,IService service)
                :base( scdata )
        {
        }
    }

    public class ColdfusionServiceComponentInstance : ServiceComponentInstance
    {
        public ColdfusionServiceComponentInstance(ServiceComponentInstanceData data)
                :base( data )
        {
        }

        public override void Start()
        {
            ActionLog.Info("ColdfusionServiceComponentInstance::Start called");
        }

        public override void Stop()
        {
            ActionLog.Info("ColdfusionServiceComponentInstance::Stop called");
        }
    }
}
