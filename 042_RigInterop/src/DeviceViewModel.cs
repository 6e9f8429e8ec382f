using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
	/// <summary>
	/// Обозреватель устройства.
	/// </summary>
	/// <remarks>
	/// Не обновляется списки, так как не гарантировано, что
	/// число источников данных или приемников данных состава
	/// устройства не можен измениться в произвольный момент времени.
	/// </remarks>
	[Obsolete]
	public sealed class DeviceViewModel : IDeviceViewModel
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public DeviceViewModel(Device device)
		{
			// The device is only stored; this view model neither attaches to it nor disposes it.
			HardwareDevice = device;
		}

		/// <summary>
		/// Device COM pointer.
		/// </summary>
		public Device HardwareDevice
		{
			get; private set;
		}

		/// <summary>
		/// IDeviceViewModel.UpdateImports implementation.
		/// </summary>
		public void UpdateImports()
		{
		}


		/// <summary>
		/// Запрос завершения работы обозревателя. 
		/// </summary>
		/// <returns>Возвращает истину в случае разрешения завершения работы,
		/// либо же ложь при отклонении запроса.</returns>
		/// <remarks>Обозреватель может отклонить запрос о разблокирования.
		/// Для свершения разблокирования последует вызов метода Shutdown.</remarks>
		public bool RequestShutdown()
		{
			// Always refuses shutdown, so a caller that waits for consent from every observer will
			// never get it from this one.
			return false;
		}


		/// <summary>
		/// Процедура завершения работы обозревателя. Вызывается при разблокировании 
		/// объекта называемой количеством ссылок, после принятия запросов на 
		/// завершения работы от множеств обозревателей.
		/// </summary>
		public void Shutdown()
		{
		}
	}
}
