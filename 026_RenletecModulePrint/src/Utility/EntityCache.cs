/*
 * Each cache is a per-uid dictionary. GetEntity either returns the stored entry or makes a fresh
 * instance through InstanceOf<T>.Create and has the subclass's Load fill it from its data service.
 * That result, or null, is stored for later calls. Dispose frees the large objects of every stored
 * entity and empties the dictionary. The three sealed subclasses differ only in the service they
 * hold and the entity type they load.
 */
using System;
using System.Collections.Generic;
using Renletec.DAL;
using Renletec.DAL.Services;

namespace Renletec.Module.Print.Utility
{
    /// <summary>
    /// Entities loaded once per print session by uid: a report lists the same client or order in
    /// many rows. An empty uid, or one the data service refuses to load
    /// (not found), gives null.
    /// </summary>
    internal abstract class EntityCache<T> : IDisposable where T : LobEntityBase
    {
        private readonly Dictionary<Guid, T> m_entities = new Dictionary<Guid, T>();

        public T GetEntity(Guid uid)
        {
            // A null result is stored as well, so a uid that failed once, or Guid.Empty, is not
            // sent to the service again in the same session.
            if (!m_entities.TryGetValue(uid, out var entity))
            {
                entity = Guid.Empty == uid ? null : TryLoad(uid);
                // Add runs only after TryLoad returns. If Load throws anything other than
                // EntityException, the exception reaches the caller, nothing is stored, and the
                // next call for that uid tries again.
                m_entities.Add(uid, entity);
            }

            return entity;
        }

        public void Dispose()
        {
            foreach (var entity in m_entities.Values)
            {
                // Entries for empty or unloadable uids are null and are skipped here.
                entity?.DisposeLargeObjects();
            }

            // After clearing, the cache can still be used, but each uid is loaded from the service
            // again.
            m_entities.Clear();
        }

        protected abstract void Load(Guid uid, T entity);

        private T TryLoad(Guid uid)
        {
            var entity = InstanceOf<T>.Create();
            try
            {
                Load(uid, entity);
                // Only an EntityException turns into a null entity; the half-filled instance is
                // dropped.
                return entity;
            }
            catch (EntityException)
            {
                return null;
            }
        }
    }

    internal sealed class ClientEntityCache : EntityCache<ClientEntity>
    {
        private readonly IClientDAService m_service;

        public ClientEntityCache(IClientDAService service) => m_service = service;

        protected override void Load(Guid uid, ClientEntity entity) => entity.Load(uid, m_service);
    }

    internal sealed class OrderEntityCache : EntityCache<OrderEntity>
    {
        private readonly IOrderDAService m_service;

        public OrderEntityCache(IOrderDAService service) => m_service = service;

        protected override void Load(Guid uid, OrderEntity entity) => entity.Load(uid, m_service);
    }

    internal sealed class ProductionEntityCache : EntityCache<ProductionEntity>
    {
        private readonly IProductionDAService m_service;

        public ProductionEntityCache(IProductionDAService service) => m_service = service;

        protected override void Load(Guid uid, ProductionEntity entity) => entity.Load(uid, m_service);
    }
}
