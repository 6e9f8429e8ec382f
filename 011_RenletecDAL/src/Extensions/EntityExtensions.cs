/*
 * Builds string IDs for client, order and production entities: each public overload picks a
 * one-letter prefix, C, M or P, and the shared helper joins it with SourceId and the compressed
 * Uid.
 */
using System;
using Renletec.Common.Utility;

namespace Renletec.DAL.Extensions
{
    public static class EntityExtensions
    {
        public static string CreateId(this ClientEntity entity)
        {
            return CreateId(entity, 'C');
        }

        public static string CreateId(this OrderEntity entity)
        {
            return CreateId(entity, 'M');
        }

        public static string CreateId(this ProductionEntity entity)
        {
            return CreateId(entity, 'P');
        }

        private static string CreateId(EntityBase entity, char type)
        {
            if (entity is null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (string.IsNullOrEmpty(entity.SourceId))
            {
                throw new NullReferenceException("SourceId not specified.");
            }

            // Example: a client with SourceId "17" yields "C17-" followed by the Uid's Compress32
            // text.
            return $"{type}{entity.SourceId}-{entity.Uid.Compress32()}";
        }
    }
}
