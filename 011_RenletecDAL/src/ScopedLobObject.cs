using System;
using BLToolkit.Reflection;
using Renletec.DAL.Extensions;

namespace Renletec.DAL
{
  /// <summary>
  /// Provides a stack-based (using) resource cleanup for accessors using non-garbage collector 
  /// resource management techniques.
  /// </summary>
  public sealed class ScopedLobObject<T> : IDisposable 
    where T : LobEntityBase
  {
    #region constructors

    /// <summary>
    /// Create a new instance.
    /// </summary>
    public ScopedLobObject()
    {
      // BLToolkit builds the concrete type, because T is normally an abstract entity.
      this.Object = InstanceOf<T>.Create();
    }

    /// <summary>
    /// Create a new instance.
    /// </summary>
    /// <param name="target"></param>
    public ScopedLobObject(T target)
    {
      this.Object = target;
    }

    #endregion

    #region properties

    /// <summary>
    /// Gets the tracked object for this instance
    /// </summary>
    public T Object { get; private set; }

    #endregion

    #region FDispose Implementation

    /// <summary>
    /// Cleans up 
    /// </summary>
    public void Dispose()
    {
      // The object is released asynchronously and the reference dropped, so Object is null after
      // disposal and a second Dispose throws.
      GC.SuppressFinalize(this);
      {
        this.Object.AsyncDisposeLob();
        this.Object = null;
      }
    }

    #endregion
  }
}
