/*
 * Connects the Coldfusion service to the frontend plugin model. Two component classes report the
 * same ServiceComponentID from ColdfusionConstants. The virtual component also gives one quota
 * entry and an icon file name, and returns null for its shortcuts and for its create, edit and
 * overview forms.
 */
using System;
using System.Resources;

using Minonex.Services.Coldfusion;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.Coldfusion.Frontend.Interfaces {
	public class ColdfusionServiceComponentInstance : ServiceComponentInstance {
		public ColdfusionServiceComponentInstance() {}
		
		public override ServiceComponentID PluginID { 
			get { return ColdfusionConstants.ServiceComponentID; }
		}
	}

	public class ColdfusionVirtualServiceComponent : VirtualServiceComponent {
		public ColdfusionVirtualServiceComponent() {}

		public override ServiceComponentID PluginID { 
			get { return ColdfusionConstants.ServiceComponentID; }
		}

		public override QuotaObject[] QuotaObjects { 
			get {
				// A new array is built on each read, so a caller that changes it does not affect
				// later reads.
				return new QuotaObject[] {
					new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", 
							"528B9F81-91FA-4ad4-B2A2-BD8F4876AA02", 
							5000)
				};
			}
		}

		public override ShortcutLink[] Shortcuts {
			get { return null; }
		}

		public override ServiceComponentForm CreateForm() {
			return null;
		}


		public override ServiceComponentForm EditForm() {
			return null;
		}

		public override ServiceComponentForm OverviewForm() {
			return null;
		}

		public override String Icon {
			get {
				// Only a bare file name is returned, with no path.
				return "Coldfusion.gif";
			}
		}
	}
}
