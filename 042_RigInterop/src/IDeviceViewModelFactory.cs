namespace Rig.Interop
{
	/// <summary>
	/// Пусть к фабрике обозревателей устройств.
	/// </summary>
	public interface IDeviceViewModelFactory
	{
		/// <summary>
		/// Создает обозреватель устройства.
		/// </summary>
		IDeviceViewModel CreateViewModel(Device device, string scope);
	}
}
