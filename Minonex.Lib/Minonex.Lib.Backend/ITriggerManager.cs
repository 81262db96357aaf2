namespace Minonex.Lib.Backend
{
	/// <summary>Raises the engine's events; services get it in IService.RegisterListeners.</summary>
	public interface ITriggerManager
	{
		void invoke(TriggerEvent e, object sender, TriggerEventArgs args);
	}
}
