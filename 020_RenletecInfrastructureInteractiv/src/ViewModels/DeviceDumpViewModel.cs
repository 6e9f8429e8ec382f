///////////////////////////////////////////////////////////////////////////////
#region Using Directives
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Prism.Events;

using Rig.Interop;
using Rig.Interop.Prism;

using Renletec.Common.Prism.Interactivity;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class DeviceDumpViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Runs a configuration import or export for one device on a thread-pool task while a progress
  /// dialog is shown, then ends that dialog on the creating thread and leaves any failure in Error
  /// for the caller to inspect.
  /// </summary>
  public class DeviceDumpViewModel : DialogViewModel
  {
    #region Construction
    public DeviceDumpViewModel(Device device, string fileName, bool import, IEventAggregator eventAggregator)
    {
      m_device = device;
      m_fileName = fileName;
      m_isImport = import;
      // Captured on the constructing thread so SendFinished can marshal the end of the dump back
      // to it.
      m_syncCtx = SynchronizationContext.Current;
      m_eventAggregator = eventAggregator;
    }//ctor
    #endregion


    #region Interface DeviceDumpViewModel
    #region Properties
    public string Message { get; private set; }
    public Exception Error { get; private set; }
    #endregion

    #region Methods
    /// <summary>
    /// Error is cleared first so a reused instance does not report the previous run's failure; the
    /// call returns at once, and completion is signalled only by the dialog ending.
    /// </summary>
    public void BeginDump()
    {
      Error = null;
      if (m_isImport)
      {
        Message = Resources.Messages.ID_MSG_CONFIG_IMPORT;
        Task.Run(() => ImportWorker());
      }
      else
      {
        Message = Resources.Messages.ID_MSG_CONFIG_EXPORT;
        Task.Run(() => ExportWorker());
      }//else
    }//BeginDump()
    #endregion
    #endregion

    #region Implementation

    #region Worker Routines
    /// <summary>
    /// Reads the file and writes it into the device; an exception from opening the file, the device
    /// call or publishing is kept and handed on instead of thrown, and the event is published only
    /// after the write succeeded.
    /// </summary>
    private void ImportWorker()
    {
      Exception error = null;
      try
      {
        using (var stream = new FileStream(m_fileName, FileMode.Open, FileAccess.Read))
          m_device.WriteConfigurationDump(stream);

        if (m_eventAggregator != null)
          m_eventAggregator.GetEvent<UxDeviceDumpEvent>().Publish(new DeviceDumpEventArgs(m_device, false));
      }//try
      catch (Exception x) { error = x; }//catch
      SendFinished(error);
    }//ImportWorker()

    private void ExportWorker()
    {
      Exception error = null;
      try
      {
        // FileMode.Create creates or truncates the target, so an existing file at that path is
        // replaced.
        using (var stream = new FileStream(m_fileName, FileMode.Create, FileAccess.Write))
          m_device.ReadConfigurationDump(stream);

        if (m_eventAggregator != null)
          m_eventAggregator.GetEvent<UxDeviceDumpEvent>().Publish(new DeviceDumpEventArgs(m_device, true));
      }//try
      catch (Exception x) { error = x; }//catch
      SendFinished(error);
    }//ExportWorker()

    private void SendFinished(Exception result)
    {
      // With no captured context the dialog is ended directly on the worker thread.
      if (m_syncCtx != null)
        m_syncCtx.Post(FinishDump, result);
      else FinishDump(result);
    }//SendFinished()

    private void FinishDump(object result)
    {
      Error = result as Exception;
      // The dialog always ends with OK, success or not; failure is read from Error, as
      // DeviceSettingsViewModel does after ShowDialog returns.
      EndDialog((int)Renletec.Infrastructure.Interactivity.Resources.DialogResult.OK);
    }//FinishDump()
    #endregion

    private readonly Device m_device;
    private readonly string m_fileName;
    private readonly bool m_isImport;
    private readonly SynchronizationContext m_syncCtx;
    private readonly IEventAggregator m_eventAggregator;
    #endregion
  }//class DeviceDumpViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
