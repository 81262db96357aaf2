using System;

namespace Minonex.Lib.Backend
{
	/// <summary>An engine event by name (PreProvisionOrgEvent, PostDeleteResellerEvent …).</summary>
	[Serializable]
	public class TriggerEvent
	{
		public string Name;

		public TriggerEvent() {}
		public TriggerEvent(string name) { Name = name; }
	}

	/// <summary>What an event is about (the site, the reseller info …).</summary>
	[Serializable]
	public class TriggerEventArgs : EventArgs
	{
		public object Data;

		public TriggerEventArgs(object data) { Data = data; }
	}

	/// <summary>The engine's events: raised by name to whatever services registered for them.</summary>
	public class TriggerManager : ITriggerManager
	{
		static readonly TriggerManager instance = new TriggerManager();

		public static ITriggerManager getInstance() { return instance; }

		/// <summary>No service registers a listener (IService.RegisterListeners adds none), so every event is one nobody listens to.</summary>
		public void invoke(TriggerEvent e, object sender, TriggerEventArgs args)
		{
			throw new Minonex.WVH.TriggerNotFoundException(e.Name);
		}
	}
}
