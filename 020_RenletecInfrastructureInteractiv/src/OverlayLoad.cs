/*
 * Defines the payload that carries an attachment entity together with a shape side, and two Prism
 * pub-sub events that both publish that payload.
 */
using Renletec.DAL;
using Rig.Interop.Core;
using System;

namespace Renletec.Infrastructure.Interactivity
{
  /// <summary>
  /// Base class for the overlay event argument, that needs the entity as data.
  /// </summary>
  public class OverlayEntityDataEventArgs : EventArgs
  {
    #region Constructors and destructor

    public OverlayEntityDataEventArgs(AttachmentEntity entity, ShapeDesign side)
    {
      this.Entity = entity;
      this.Side   = side;
    }

    #endregion

    #region Public properties

    public AttachmentEntity Entity { get; private set; }
    public ShapeDesign Side { get; private set; }

    #endregion
  }

  /// <summary>
  /// Save and sync are distinct event types, so subscribers choose one by type while sharing the
  /// same argument class.
  /// </summary>
  public sealed class OverlaySaveEvent : Prism.Events.PubSubEvent<OverlayEntityDataEventArgs>
  {
  }

  public sealed class OverlaySyncEvent : Prism.Events.PubSubEvent<OverlayEntityDataEventArgs>
  {
  }
}
