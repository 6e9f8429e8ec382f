/*
 * Extension methods stamp client, order, production and measurement entities with identity and
 * audit data taken from the current user and machine name. A new entity gets a fresh Uid, the
 * given station as SourceId and new creation info. An existing one only gets modification info
 * recorded.
 */
using System;

using Renletec.DAL.Extensions;

namespace Renletec.DAL.SingleFile.Extensions
{
    internal static class EntityExtensions
    {
        public static void UpdateCreationInfo(this ClientEntity entity, string stationID)
        {
            if (entity.IsNew)
            {
                entity.Uid = Guid.NewGuid();
                entity.SourceId = stationID;
                // The Id is produced by CreateId only after Uid and SourceId have been assigned on
                // this entity.
                entity.Id = entity.CreateId();
                // Creation info is reset with InitNew before the creator is stamped, so
                // SetCreation writes into a fresh record.
                entity.CreationInfo.InitNew();
                entity.CreationInfo.SetCreation(Environment.UserName, Environment.MachineName);
            }
            else
            {
                // Existing entities keep their Uid, SourceId and Id, and stationID is ignored on
                // this path.
                entity.CreationInfo.SetModification(Environment.UserName, Environment.MachineName);
            }
        }

        public static void UpdateCreationInfo(this OrderEntity entity, string stationID)
        {
            if (entity.IsNew)
            {
                entity.Uid = Guid.NewGuid();
                entity.SourceId = stationID;
                entity.Id = entity.CreateId();
                entity.CreationInfo.InitNew();
                entity.CreationInfo.SetCreation(Environment.UserName, Environment.MachineName);
            }
            else
            {
                entity.CreationInfo.SetModification(Environment.UserName, Environment.MachineName);
            }
        }

        /// <summary>
        /// Unlike the client and order overloads, this overload and the measurement one never
        /// assign Id.
        /// </summary>
        public static void UpdateCreationInfo(this ProductionEntity entity, string stationID)
        {
            if (entity.IsNew)
            {
                entity.Uid = Guid.NewGuid();
                entity.SourceId = stationID;
                entity.CreationInfo.InitNew();
                entity.CreationInfo.SetCreation(Environment.UserName, Environment.MachineName);
            }
            else
            {
                entity.CreationInfo.SetModification(Environment.UserName, Environment.MachineName);
            }
        }

        public static void UpdateCreationInfo(this MeasurementEntity entity, string stationID)
        {
            if (entity.IsNew)
            {
                entity.Uid = Guid.NewGuid();
                entity.SourceId = stationID;
                entity.CreationInfo.InitNew();
                entity.CreationInfo.SetCreation(Environment.UserName, Environment.MachineName);
            }
            else
            {
                entity.CreationInfo.SetModification(Environment.UserName, Environment.MachineName);
            }
        }
    }
}
