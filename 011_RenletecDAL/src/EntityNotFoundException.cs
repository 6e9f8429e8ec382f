/*
 * An exception for an entity, given by its Guid or by the entity itself, that was not found during
 * an action; it adds no fields and passes every argument to EntityException.
 */
using System;
using System.Runtime.Serialization;

namespace Renletec.DAL
{
    [Serializable]
    public class EntityNotFoundException : EntityException
    {               
        public EntityNotFoundException(Guid uid, EntityAction action) : base(uid, action)
        {
        }

        public EntityNotFoundException(EntityBase entity, EntityAction action) : base(entity, action)
        {
        }

        /// <summary>
        /// Formatters that honour [Serializable] use this constructor when they rebuild the
        /// exception, and it hands the stored data to the base class to restore.
        /// </summary>
        protected EntityNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
