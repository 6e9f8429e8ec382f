using System;
using System.ComponentModel;
using System.Diagnostics;


namespace Renletec.Common.Services.Implementation
{
  /// <summary>
  /// This class is the event log writer.
  /// </summary>
  public sealed class EventLogger : IEventLogger
  {
    /// <summary>
    /// Opens the named event log if it exists.
    /// </summary>
    public EventLogger( string logName )
    {
      // If the log does not exist, m_log stays null and every LogEvent call does nothing.
      if ( EventLog.Exists( logName ) )
      {
        m_log = new EventLog( logName );
      }
      else
      {
        m_log = null;
      }
    }

    /// <summary>
    /// Release all resources held by this instance.
    /// </summary>
    ~EventLogger()
    {
      Dispose( false );
    }

    public object SyncRoot
    {
      get { return m_syncRoot; }
    }

    public void LogEvent( string source, EventLogEntryType eventType, Int64 eventId, Int32 categoryId, params object[] args )
    {
      // The source is set on the shared log and then used by the write, so both steps must stay
      // under one lock or concurrent callers could write under each other's source.
      lock ( SyncRoot )
      {
        if ( m_log == null )
          return;

        try
        { // It may fail to open the event log source because we may not be running under the expected account.
          m_log.Source = source;

          EventInstance code = new EventInstance( eventId, categoryId, eventType );

          if ( args != null )
          {
            m_log.WriteEvent( code, args );
          }
          else
          {
            // An empty array is passed so the entry is written with no insertion strings.
            m_log.WriteEvent( code, new object[ 0 ] );
          }
        }
        catch ( InvalidOperationException )
        {
          // If we failed to write the event log swallow the exception.
          return;
        }
        catch ( Win32Exception )
        {
          // If we failed to write the event log swallow the exception.
          return;
        }
      }
    }

    public void LogEvent( string source, EventLogEntryType eventType, Int64 eventId, params object[] args )
    {
      // Category 0 is used when the caller gives none.
      LogEvent( source, eventType, eventId, 0, args );
    }

    #region IDisposable Members

    ///<summary>
    /// Release all resources held by this instance.
    ///</summary>
    public void Dispose()
    {
      Dispose( true );

      GC.SuppressFinalize( this );
    }

    private void Dispose( bool disposing )
    {
      if ( disposing )
      {
        if ( m_log != null )
        {
          m_log.Dispose();
          // Clearing the field makes repeated Dispose calls harmless and later writes return
          // early.
          m_log = null;
        }
      }
    }

    private EventLog m_log;
    private readonly object m_syncRoot = new object();
    #endregion IDisposable Members
  } // End of class EventLogger
}
