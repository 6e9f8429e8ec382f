using System;
using BLToolkit.EditableObjects;

namespace Renletec.DAL
{
  /// <summary>
  /// Provides a stack-based (using) resource cleanup for locking 
  /// an <see cref="EditableObject"/> instance.
  /// </summary>
  public sealed class ScopedNotifyLock : IDisposable
  {
    #region constructors

    /// <summary>
    /// Create a new instance.
    /// </summary>
    /// <param name="target">the instance to lock.</param>
    public ScopedNotifyLock(EditableObject target)
    {
        // Notification stays suspended until Dispose; these scopes nest, and each one needs its
        // own Dispose.
        m_target = target;
        m_target.LockNotifyChanges();
    }

    #endregion

    #region FDispose Implementation

    /// <summary>
    /// Cleans up 
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this);
      {
        // Clearing the target makes a repeated Dispose do nothing, so notification is never
        // unlocked twice.
        if (m_target != null)
        {
          m_target.UnlockNotifyChanges();
          m_target = null;
        }
      }
    }

    #endregion

    #region members

    EditableObject m_target;

    #endregion
  }
}
