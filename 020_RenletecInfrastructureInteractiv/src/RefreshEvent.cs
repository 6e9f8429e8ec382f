/*
 * Prism pub-sub event whose argument type holds no data; publishing it is the whole message.
 */
using Prism.Events;
using System;

namespace Renletec.Infrastructure.Interactivity
{
  public sealed class AttachmentRefreshListEventArgs : EventArgs
  {
  }

  public sealed class AttachmentRefreshListEvent : PubSubEvent<AttachmentRefreshListEventArgs>
  {
  }
}
