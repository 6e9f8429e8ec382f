/*
 * Defines the payload of context events, which is an action plus an optional entity uid. Three
 * Prism PubSubEvent types publish that payload separately for clients, orders and productions.
 */
using System;
using Renletec.Common.Prism.Services;
using Prism.Events;

namespace Renletec.DAL.Models
{
    public class ContextManagerEventArgs : EventArgs
    {
        public ContextManagerEventArgs(Guid uidEntity, EntityAction action)
        {
            UidEntity = uidEntity;
            Action = action;
        }

        /// <summary>
        /// UidEntity stays Guid.Empty here, which the IsSynchronizedWithContext extensions treat as
        /// matching any context.
        /// </summary>
        public ContextManagerEventArgs(EntityAction action)
        {
            Action = action;
            UidEntity = Guid.Empty;
        }

        public EntityAction Action { get; private set; }
        public Guid UidEntity { get; private set; }
    }



    public class ContextManagerClientEvent : PubSubEvent<ContextManagerEventArgs> { }
    public class ContextManagerOrderEvent : PubSubEvent<ContextManagerEventArgs> { }
    public class ContextManagerProductionEvent : PubSubEvent<ContextManagerEventArgs> { }
}
