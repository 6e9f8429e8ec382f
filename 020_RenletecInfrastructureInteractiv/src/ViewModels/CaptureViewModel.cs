///////////////////////////////////////////////////////////////////////////////

#region Using Directives
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;

using Rig.Interop;

using Renletec.Common.Prism.Interactivity;
using Renletec.Services;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class CaptureViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Base for capture dialogs: subclasses supply the image stream and a suggested file name, and
  /// report captures through ImageCaptured, which is raised through the synchronization context
  /// captured when the instance was created.
  /// </summary>
  public abstract class CaptureViewModel: DialogViewModel
  {
    protected CaptureViewModel(IHardwareManager hardwareManager, string scope)
    {
      m_scope = scope;
      HardwareManager = hardwareManager;
    }

    public abstract Stream ReadImage();
    public abstract string SuggestFileName();

    /// <summary>
    /// The pool is looked up with the scope given at construction on every read, so the result is
    /// whatever the hardware manager holds for that key at that moment.
    /// </summary>
    public ReadOnlyObservableCollection<IDeviceViewModel> Devices { get { return HardwareManager.Pool[m_scope]; } }
    public IHardwareManager HardwareManager { get; private set; }

    protected SynchronizationContext SyncContext { get { return m_syncCtx; } }
    /// <summary>
    /// Posts rather than invokes, so a capture reported from a worker thread reaches handlers on
    /// the creating thread; the handler list is read when the posted callback runs.
    /// </summary>
    protected void RaiseImageCaptured(ImageCaptureEventArgs args)
    { m_syncCtx.Post(a => ImageCaptured?.Invoke(this, (ImageCaptureEventArgs)a), args); }
    public event EventHandler<ImageCaptureEventArgs> ImageCaptured;

    private readonly string m_scope;
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the context current on the
    /// thread that constructs the view model.
    /// </summary>
    private readonly SynchronizationContext m_syncCtx = SynchronizationContext.Current;
  }//class CaptureViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
