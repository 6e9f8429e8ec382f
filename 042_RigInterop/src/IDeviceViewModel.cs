namespace Rig.Interop
{
	/// <summary>
	/// Обозреватель устройства.
	/// </summary>
	public interface IDeviceViewModel
	{
		/// <summary>
		/// Устройство, данные которого обозревает данный обозреватель.
		/// </summary>
		Device HardwareDevice
		{
			// Read-only for observers; the implementation sets it once in its constructor.
			get;
		}

		/// <summary>
		/// Обновление источников и приемников данных, составляющих состав обозреваемого устройства.
		/// </summary>
		void UpdateImports();


		/// <summary>
		/// Запрос завершения работы обозревателя. 
		/// </summary>
		/// <returns>Возвращает истину в случае разрешения завершения работы,
		/// либо же ложь при отклонении запроса.</returns>
		/// <remarks>Обозреватель может отклонить запрос о разблокирования.
		/// Для свершения разблокирования последует вызов метода Shutdown.</remarks>
		bool RequestShutdown();


		/// <summary>
		/// Процедура завершения работы обозревателя. Вызывается при разблокировании 
		/// объекта называемой количеством ссылок, после принятия запросов на 
		/// завершения работы от множеств обозревателей.
		/// </summary>
		void Shutdown();
	}
}
