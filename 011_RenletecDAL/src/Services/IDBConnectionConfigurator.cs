/*
 * A connection setup that loads and saves itself through a settings manager and can connect or
 * test; both of those hand back an Exception object as their result.
 */
using System;
using System.Windows.Input;
using Renletec.Common.Prism.Services;

using Prism.Ioc;

namespace Renletec.DAL.Services
{
	public interface IDBConnectionConfigurator : IEquatable<IDBConnectionConfigurator>
	{
		Guid Uid { get; }
		string Name { get; }
		bool IsDirty { get; }
		ICommand UpdateInteractiveSession { get; }

		bool Load(ISettingsManager settingsManager);
		void Save(ISettingsManager settingsManager);

		Exception Connect(IContainerRegistry container);
		Exception TestConnection();
	}
}
