using Prism.Events;
using Rig.Interop.Core;
using System;

namespace Renletec.Infrastructure.Interactivity
{
  // Base class for the overlay event argument, that needs the attachment Uid as data.
  public class OverlayLoadEventArgs : EventArgs
  {
    #region Constructors and destructor

    /// <summary>
    /// Carries only the attachment id and side, so handlers must look up the attachment themselves.
    /// </summary>
    public OverlayLoadEventArgs(Guid uidAttachment, ShapeDesign side)
    {
      this.AttachmentUid  = uidAttachment;
      this.Side           = side;
    }

    #endregion

    #region Public properties

    public Guid AttachmentUid { get; private set; }
    public ShapeDesign Side { get; private set; }

    #endregion
  }

  /// <summary>
  /// Published with the attachment id and the side to load the overlay for.
  /// </summary>
  public sealed class OverlayLoadEvent : PubSubEvent<OverlayLoadEventArgs>
  {
  }
}
