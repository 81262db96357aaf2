namespace Minonex.Lib.Backend
{
	/// <summary>Where a service registers for the engine's events (IService.RegisterListeners); the engine's trigger manager implements it.</summary>
	public interface ITriggerManager
	{
	}
}
