/*
 * Extends EntityBase with a thread-safe count of loads in progress. Subclasses call
 * BeginPendingLoad and EndPendingLoad around each load, and HasPendingLoads reports a nonzero
 * count. InitNew and DisposeLargeObjects reset the count to zero.
 */
using System.Threading;

namespace Renletec.DAL
{
    public abstract class LobEntityBase : EntityBase            
    {
        private int m_pendingLoads;

        public bool HasPendingLoads
        {
            // CompareExchange with 0 and 0 never changes the value, so it serves as an atomic
            // read.
            get { return Interlocked.CompareExchange(ref m_pendingLoads, 0, 0) != 0; }
        }

        public override void InitNew()
        {
            base.InitNew();
            Interlocked.Exchange(ref m_pendingLoads, 0);
        }

        public virtual void DisposeLargeObjects()
        {
            Interlocked.Exchange(ref m_pendingLoads, 0);
        }

        protected void BeginPendingLoad()
        {
            Interlocked.Increment(ref m_pendingLoads);
        }

        protected void EndPendingLoad()
        {
            Interlocked.Decrement(ref m_pendingLoads);
        }
    }
}
