/*
 * Wraps a digitizer device for the measurement screen. Its measure command is enabled only while
 * the device is Ready, and running it starts a measurement. When a measurement finishes
 * successfully, the data is read into a new measurement item, which the parent model adds through
 * its sync context when it has one. Device state changes raise a property notification and
 * re-query the command. Dispose unsubscribes from the device and clears both references, which
 * disables the command.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using Prism.Commands;
using Prism.Events;

using System.Windows.Threading;

using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Params;
using Renletec.Common.Prism.Commands;
using Renletec.Common.Utility;
using Renletec.DAL.Models;

using Rig.Interop;
using Rig.Interop.Com;

namespace Renletec.Module.Digitizer.ViewModels
{
    public sealed class DigitizerViewModel : IDeviceViewModel, INotifyPropertyChanged, IDisposable
	{
		public ICommand MeasureCommand
		{
			get { return m_cmdMeasure; }
		}

		public Device HardwareDevice
		{
			get { return m_device; }
		}

		/// <summary>
		/// These lifecycle hooks do nothing, and RequestShutdown always agrees to shut down.
		/// </summary>
		public void UpdateImports() { }
		public bool RequestShutdown() { return true; }
		public void Shutdown() { }

		/// <summary>
		/// Creates a new instance of digitizer.
		/// </summary>
		/// <param name="rootModel">The parent MeasurementsViewModel.</param>
		public DigitizerViewModel(DigiDevice device, MeasurementsViewModel rootModel)
		{
			m_rootModel = rootModel;
            m_cmdMeasure = new DelegateCommand(OnMeasureExecute, OnMeasureCanExecute);

			m_device = device;
			// Dispose removes both handlers; until then the device's events keep a reference to
			// this model.
			m_device.StateChanged += OnDeviceStateChanged;
            m_device.MeasurementFinished += OnMeasurementFinished;
        }


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

		#endregion

		#region IDisposable

		public void Dispose()
        {
            if (m_device != null)
            {
                m_device.StateChanged -= OnDeviceStateChanged;
                m_device.MeasurementFinished -= OnMeasurementFinished;
                m_device = null;
            }

            m_rootModel = null;

            GC.SuppressFinalize(this);
        }

        #endregion

        #region device calbacks

        /// <summary>
        /// One shared instance, naming the nested path "HardwareDevice.State", is reused for every
        /// state notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs kStateArgs = new PropertyChangedEventArgs("HardwareDevice.State");


        private void OnMeasurementFinished(object sender, DigitizerOperationEventArgs e)
		{
            // A failed measurement, a disposed model or a read-only parent produces no new item.
            if (!e.Status || m_rootModel == null) { return; }

			if (m_rootModel.IsReadOnly) { return; }

			// Any exception while creating, reading or posting the item is swallowed, and that
			// measurement is lost.
			try
			{
                var miModel = m_rootModel.CreateMeasurementItemViewModel();

                // The item is initialized for the device's current data format before the device
                // fills it with data.
                m_device.ReadData(miModel.Initialize(m_device.DataFormat));

                if (m_rootModel.SyncContext != null)
						{
                            // Post runs the add asynchronously on the context. The lambda reads
                            // m_rootModel when it runs, so the add is skipped if Dispose has
                            // cleared it meanwhile.
                            m_rootModel.SyncContext.Post(mi => m_rootModel?.AddMeasurement(mi as MeasurementItemViewModel), miModel);
						}
						else
						{
                            m_rootModel.AddMeasurement(miModel);
						}
            }
            catch (Exception)
			{
            }
        }

        private void OnDeviceStateChanged(object sender, DeviceStateEventArgs e)
        {
            TriggerEvents();
        }

        private void TriggerEvents()
        {
			NotifyPropertyChanged(kStateArgs);

			if (m_rootModel != null)
			{
				// "Queues or posts" the specified delegate for execution on the platform specified by RaiseCanExecuteChanged
				//    https://prismlibrary.com/docs/commands/delegatecommand.html
				//    https://docs.microsoft.com/en-us/dotnet/api/system.threading.synchronizationcontext
				if (m_rootModel.SyncContext != null)
				{
					m_cmdMeasure.RaiseCanExecuteChanged(m_rootModel.SyncContext);
				}
				else
				{
					m_cmdMeasure.RaiseCanExecuteChanged();
				}
			}
		}

        #endregion

        #region invokers

        /// <summary>
        /// A disposed model (m_device null) always reports the command as disabled.
        /// </summary>
        private bool OnMeasureCanExecute() { return m_device != null ? m_device.State == DeviceState.Ready : false; }

        private void OnMeasureExecute()
        {
            try
            {
				// Any exception from starting the measurement is ignored.
				m_device.StartMeasurement();
			}
            catch
			{
			}
		}

		#endregion

		#region fields

		DigiDevice m_device;
		MeasurementsViewModel m_rootModel;
        /// <summary>
        /// Created once in the constructor, and its can-execute state is refreshed only through
        /// TriggerEvents.
        /// </summary>
        private readonly DelegateCommand m_cmdMeasure;

		#endregion
	}
}
