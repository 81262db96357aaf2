/*
 * Gives w3svc instance data a fixed name, version "5.0", and the startable and configurable flags,
 * set after the base constructor runs.
 */
using System;
using Minonex.WVH;

namespace Minonex.Services.w3svc
{
    /// <summary>
    /// Represents service component instance meta data.
    /// </summary>
    public class W3svcServiceComponentInstanceData : ServiceComponentInstanceData
    {
        public W3svcServiceComponentInstanceData() : base()
        {

            this.Name = "w3svc";
            this.Version = "5.0";
            this.IsStartable = true;
            this.IsConfigurable = true;

        }
    }

}
