/*
 * Declares the actions that can be taken on an attachment item, and the contract a handler
 * implements to report which actions it supports, carry them out and expose its custom actions.
 */
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility.Windows;
using Renletec.DAL;
using Prism.Ioc;
using Renletec.Infrastructure.Extensions;

namespace Renletec.Infrastructure
{
    public enum AttachmentItemAction
    {
        Download = 0,
        Open = 1,
        Custom = 2
    }

    public interface IAttachmentItemActionHandler
    {
        bool CanHandleAction(AttachmentItem item, AttachmentItemAction action);
        void HandleAction(AttachmentItem item, AttachmentItemAction action, string defaultFolder);
        AttachmenItemCustomAction[] CustomActions { get; }
    }
}
