/*
 * Exceptions that tie a failed entity operation to the entity's Uid, its string Id when an entity
 * is given, and the EntityAction attempted. The base type writes these three values into
 * serialization data and reads them back. The generic subtype also keeps the typed entity, but
 * only in memory, and the not-found subtype defaults its action to Load. None of the constructors
 * passes a message to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Renletec.DAL
{
    [Serializable]
    public class EntityException : Exception
    {
        public EntityException(Guid uid, EntityAction action)
        {
            Action = action;
            Uid = uid;
        }

        public EntityException(EntityBase entity, EntityAction action)
        {
            Action = action;
            // The entity must not be null, because its Uid and Id are read here.
            Uid = entity.Uid;
            Id = entity.Id;
        }

        protected EntityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Uid = Guid.Parse(info.GetString("Uid"));
            Id = info.GetString("Id");
            Action = (EntityAction)info.GetInt32("Action");
        }

        public Guid Uid { get; private set; }

        public string Id { get; private set; }

        public EntityAction Action { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The "B" format wraps the Guid in braces, which Guid.Parse in the deserializing
            // constructor accepts.
            info.AddValue("Uid", Uid.ToString("B"));
            info.AddValue("Id", Id);
            info.AddValue("Action", (int)Action);

            base.GetObjectData(info, context);
        }
    }

    [Serializable]
    public class EntityException<T> : EntityException where T : EntityBase
    {
        public EntityException(Guid uid, EntityAction action)
            : base(uid, action)
        {
            Entity = null;
        }

        protected EntityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Entity is never serialized, so a deserialized exception carries only Uid, Id and
            // Action.
            Entity = null;
        }

        public EntityException(T entity, EntityAction action)
            : base(entity, action)
        {
            Entity = entity;
        }

        public T Entity { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }

    [Serializable]
    public class EntityNotFoundException<T> : EntityException<T> where T : EntityBase
    {
        public EntityNotFoundException(Guid uid, EntityAction action)
            : base(uid, action) { }

        public EntityNotFoundException(Guid uid)
            : base(uid, EntityAction.Load) { }

        public EntityNotFoundException(T entity, EntityAction action)
            : base(entity, action) { }
    }
}
