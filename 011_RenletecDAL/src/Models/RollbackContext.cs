/*
 * Holds a current uid plus one level of undo. Push saves the current uid as the rollback value
 * before replacing it. Pop restores that value and clears the rollback slot. Because this is a
 * struct, copies do not share state.
 */
using System;

namespace Renletec.DAL.Models
{
    struct RollbackContext
    {
        Guid m_rollbackUid;
        Guid m_currentUid;

        public RollbackContext(Guid current)
        {
            m_currentUid = current;
            m_rollbackUid = Guid.Empty;
        }

        public RollbackContext(Guid current, Guid rollback)
        {
            m_currentUid = current;
            m_rollbackUid = rollback;
        }

        public Guid Current { get { return m_currentUid; } set { m_currentUid = value; } }

        public void Push(Guid current)
        {
            m_rollbackUid = m_currentUid;
            m_currentUid = current;
        }

        /// <summary>
        /// For example, Push(B) over A followed by Pop() gives A. A second Pop() then gives
        /// Guid.Empty, since only one level is kept.
        /// </summary>
        public Guid Pop()
        {
            m_currentUid = m_rollbackUid;
            m_rollbackUid = Guid.Empty;
            return m_currentUid;
        }

        public void Clear()
        {
            m_currentUid = Guid.Empty;
            m_rollbackUid = Guid.Empty;
        }
    }
}
