///////////////////////////////////////////////////////////////////////////////
#region Using Directives
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Prism;
using Prism.Commands;
using Prism.Events;

using Rig.Interop;
using Rig.Interop.Com;
using Rig.Interop.Prism;

using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Services;
using Renletec.Common.UAC;
using Renletec.Common.UAC.Client;

using Renletec.Infrastructure.Extensions;
using Renletec.Infrastructure.Interactivity.Resources;
using IInteractivityService = Renletec.Common.Prism.Services.IInteractivityService;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class DeviceSettingsViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Base for device settings pages: tracks the selected device view model, keeps it active only
  /// while this page is active, and offers import and export of the device configuration through a
  /// progress dialog backed by DeviceDumpViewModel.
  /// </summary>
  public abstract class DeviceSettingsViewModel: SettingsViewModel
  {
    #region Construction
    protected DeviceSettingsViewModel(IHardwareManager hardwareManager, ISettingsManager settingsManager, IEventAggregator eventAggregator,
      IApplicationService applicationService, IInteractivityService interactivityService):
      base(settingsManager, interactivityService)
    {
      // Both dump commands share OnDumpCanExecute; in this class their availability is re-raised
      // only when CurrentDevice is set.
      m_cmdImportConfig = new DelegateCommand(OnImportConfigExecute, OnDumpCanExecute);
      m_cmdExportConfig = new DelegateCommand(OnExportConfigExecute, OnDumpCanExecute);

      m_eventAggregaor = eventAggregator;
      // Without an application service no shutdown hook is registered, so OnApplicationShutdown is
      // not called from here.
      if (applicationService != null)
        applicationService.ShutdownCommand.RegisterCommand(new DelegateCommand(OnApplicationShutdown));

      HardwareManager = hardwareManager;
    }//ctor
    #endregion


    #region Interface DeviceSettingsViewModel
    #region Properties
    public abstract ReadOnlyObservableCollection<IDeviceViewModel> Devices { get; }
    public IHardwareManager HardwareManager { get; private set; }

    public virtual IDeviceViewModel CurrentDevice {
      get { return m_currentDevice; }
      set {
        // The outgoing device is deactivated before the field changes, because SetDeviceActive
        // acts on whatever CurrentDevice returns.
        SetDeviceActive(false);

        m_currentDevice = value;
        // The new device becomes active only if this page is active as well; see SetDeviceActive.
        SetDeviceActive(true);

        this.NotifyPropertyChanged(kCurrentDeviceArgs);
        // The can-execute refresh is posted to the context captured at construction; with no
        // context it is skipped.
        if (m_syncCtx != null)
          m_syncCtx.Post(_ => { m_cmdExportConfig.RaiseCanExecuteChanged(); m_cmdImportConfig.RaiseCanExecuteChanged(); }, null);
      }//set
    }//CurrentDevice

    public override bool IsActive
    {
      get { return base.IsActive; }
      set
      {
        base.IsActive = value;

        // Re-applies the page state to the current device: SetDeviceActive(true) yields true &&
        // IsActive, so switching the page off also deactivates the device.
        SetDeviceActive(true);
      }
    }//IsActive

    public DialogRequest ProgressRequest { get { return m_reqProgress; } }
    public ICommand ImportConfigCommand { get { return m_cmdImportConfig; } }
    public ICommand ExportConfigCommand { get { return m_cmdExportConfig; } }
    #endregion

    #region Event Handling
    protected virtual void OnExportConfigExecute()
    {
      // Relies on a selected device, which the command's can-execute requires.
      var device = CurrentDevice.HardwareDevice;
      var filter = new Tuple<string, string>(device.GetDumpFileFilterName(), device.GetDumpFileExtension());
      var suggest = new System.Text.StringBuilder();
      // The suggested name is built from the model and serial number values, each passed to
      // AppendString with '_'.
      suggest.AppendString(device.Model.Value, '_');
      suggest.AppendString(device.SerialNumber.Value, '_');

      var fileName = InteractivityService.SafeSaveFileDialog(suggest.ToString(), SettingsManager.GetFolderEnsureLocation(AppFolder.Export), filter);
      // A null or empty name means the save dialog was cancelled.
      if (string.IsNullOrEmpty(fileName))
        return;

      // show progress and block ui
      var viewmodel = new DeviceDumpViewModel(CurrentDevice.HardwareDevice, fileName, false, m_eventAggregaor);
      // The dump starts before the dialog is shown; the worker ends the dialog when it finishes,
      // and Error is read only after ShowDialog returns.
      viewmodel.BeginDump();
      m_reqProgress.ShowDialog(viewmodel);

      var msg = viewmodel.Error == null ? Resources.Messages.ID_S_CONFIG_EXPORT : Resources.Messages.ID_E_CONFIG_EXPORT;
      // Success is reported with the asterisk icon, failure with the hand icon and the exception
      // passed along.
      var image = viewmodel.Error == null ? MessageBoxImage.Asterisk : MessageBoxImage.Hand;
      InteractivityService.SafeShowMessage(msg, MessageBoxButton.OK, image, viewmodel.Error);
    }//OnExportConfigExecute()

    protected virtual void OnImportConfigExecute()
    {
      var device = CurrentDevice.HardwareDevice;
      var filter = new Tuple<string, string>(device.GetDumpFileFilterName(), device.GetDumpFileExtension());

      var fileName = InteractivityService.SafeOpenFileDialog(SettingsManager.GetFolderEnsureLocation(AppFolder.Export), filter);
      if (string.IsNullOrEmpty(fileName))
        return;

      // Importing replaces the device configuration, so the user confirms first; the default
      // answer is No.
      var result = InteractivityService.SafeShowMessage(Messages.ID_MSG_CONFIG_CONFIRM_IMPORT,
        MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

      if (result == MessageBoxResult.No)
        return;

      try
      {
        // A UacException thrown anywhere in this block is swallowed below, so the import ends
        // without a result message in that case.
        using (var elevate = new ScopedUacContext())
        {
          // show progress and block ui
          var viewmodel = new DeviceDumpViewModel(CurrentDevice.HardwareDevice, fileName, true, m_eventAggregaor);
          viewmodel.BeginDump();
          m_reqProgress.ShowDialog(viewmodel);

          var msg = viewmodel.Error == null ? Resources.Messages.ID_S_CONFIG_IMPORT : Resources.Messages.ID_E_CONFIG_IMPORT;
          var image = viewmodel.Error == null ? MessageBoxImage.Asterisk : MessageBoxImage.Hand;
          InteractivityService.SafeShowMessage(msg, MessageBoxButton.OK, image, viewmodel.Error);
        }//using
      }//try
      catch(UacException)
      {
        // ignore
      }//catch
    }//OnImportConfigExecute()

    protected virtual bool OnDumpCanExecute()
    {
      // Requires a selected device that supports configuration dumps and whose state is neither
      // Busy nor Undefined.
      return CurrentDevice != null && CurrentDevice.HardwareDevice.SupportsConfigurationDump()
          && CurrentDevice.HardwareDevice.State != DeviceState.Busy && CurrentDevice.HardwareDevice.State != DeviceState.Undefined;
    }//OnDumpCanExecute()

    protected virtual void OnApplicationShutdown()
    {
      SetDeviceActive(false);

      // Only device view models that implement IDisposable are disposed.
      var dispDev = m_currentDevice as IDisposable;
      if (dispDev != null)
        dispDev.Dispose();

      // The field is cleared directly rather than through the setter, so no property change is
      // raised and nothing is activated.
      m_currentDevice = null;
    }//OnApplicationShutdown()
    #endregion
    #endregion


    #region Implementation

    #region Worker Routines
    /// <summary>
    /// Writes isActive &amp;&amp; IsActive to the current device when it implements IActiveAware;
    /// with the page inactive, SetDeviceActive(true) still writes false, and other devices are left
    /// untouched.
    /// </summary>
    protected void SetDeviceActive(bool isActive)
    { var ctrl = CurrentDevice as IActiveAware; if (ctrl != null) ctrl.IsActive = isActive && IsActive; }
    #endregion

    #region Data members
    private readonly DelegateCommand m_cmdImportConfig;
    private readonly DelegateCommand m_cmdExportConfig;

    private readonly IEventAggregator m_eventAggregaor;

    private IDeviceViewModel m_currentDevice;
    private readonly DialogRequest m_reqProgress = new DialogRequest();
    /// <summary>
    /// Built once per type so every CurrentDevice change reuses the same event arguments.
    /// </summary>
    private static readonly PropertyChangedEventArgs kCurrentDeviceArgs = PropertyExtensions.CreateEventArgs<DeviceSettingsViewModel>(m => m.CurrentDevice);
    private SynchronizationContext m_syncCtx = SynchronizationContext.Current;
    #endregion
    #endregion
  }//class DeviceSettingsViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
