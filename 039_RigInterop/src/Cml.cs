/*
 * Cml is a lazily created singleton over an ICmlFactory, which it fetches from the current
 * PluginManager. It offers stream encryption wrappers and license queries. The factory is fetched
 * in the constructor if a manager already exists. After that it follows ManagerStateChanged: it is
 * fetched again when a manager becomes available and dropped when it goes away. The crypto methods
 * wrap the caller's Stream in a StreamAdaptor, hand it to the native factory, and wrap the
 * returned native stream in a ComStreamAdaptor. That adaptor is either read-only or write-only.
 */
using System;
using System.IO;
using Rig.Interop.Com;
using Rig.Interop.Core;

namespace Rig.Interop
{
    public sealed class Cml
    {

        #region public
        /// <summary>
        /// Each access takes the lock, so concurrent first calls create only one instance; that
        /// instance subscribes to a static event and so stays referenced.
        /// </summary>
        public static Cml Instance
        {
            get
            {
                lock( s_instanceLock )
                {
                    if( s_instance == null )
                    {
                        s_instance = new Cml();
                    }
                    return s_instance;
                }
            }
        }

        public Stream CreateCryptoReader( Stream sourceStream )
        {
            if( sourceStream == null )
            {
                throw new ArgumentNullException( "sourceStream" );
            }
            if( m_factory == null )
            {
                throw new InvalidOperationException( "CML factory not initialized" );
            }

            // The returned stream decrypts what it reads from sourceStream and is limited to
            // reading by ComStreamAdaptor.Options.CanRead.
            return new ComStreamAdaptor( m_factory.createCryptoReader( new StreamAdaptor( sourceStream ) ), ComStreamAdaptor.Options.CanRead );
        }

        public Stream CreateCryptoWriter( Stream targetStream, bool useLargeBlocks )
        {
            if( targetStream == null )
            {
                throw new ArgumentNullException( "targetStream" );
            }
            if( m_factory == null )
            {
                throw new InvalidOperationException( "CML factory not initialized" );
            }

            // useLargeBlocks is passed unchanged to the native writer; the returned stream only
            // allows writing.
            return new ComStreamAdaptor( m_factory.createCryptoWriter( new StreamAdaptor( targetStream ), useLargeBlocks ), ComStreamAdaptor.Options.CanWrite );
        }

        /// <summary>
        /// Retrieves license information from the dongle.
        /// </summary>
        /// <exception cref="CmlLicenseNotFoundException">If the license for the specific dongle was not found.</exception>
        /// <exception cref="CmlLicenseExpiredException">If the license for the specific dongle has expired.</exception>
        /// <exception cref="CmlException">If a non-handled COM exception was thrown while retrieving the information.</exception>
        /// <returns>The license information as stored on the dongle.</returns>
        public LicenseInformation GetLicenseInformation( uint dongle, bool forceLocal = false )
        {
            try
            {
                new LicenseInformation();
                // COM errors from the native call are turned into the Cml exception types below,
                // keyed on the HRESULT.
                return ComObject.FromRCW<LicenseInformation>( m_factory.getLicenseInformation( dongle, forceLocal ) );
            }
            catch( System.Runtime.InteropServices.COMException e )
            {
                // This HRESULT is mapped to CmlLicenseNotFoundException.
                if( e.HResult == unchecked( (int)0x80070490 ) )
                {
                    throw new CmlLicenseNotFoundException();
                }
                else if( e.HResult == unchecked( (int)0x80071AC6 ) )
                {
                    throw new CmlLicenseExpiredException();
                }
                // Any other COMException becomes a plain CmlException, and the HRESULT is not
                // carried along.
                throw new CmlException();
            }
        }

        public LicenseInformation GetApplicationLicenseInformation()
        {
            return ComObject.FromRCW<LicenseInformation>( m_factory.getApplicationLicenseInformation() );
        }
        #endregion
        #region private
        private Cml()
        {
            // The handler is attached before Current is checked, so a manager that appears right
            // after the check still triggers InitializeFactory; running it twice just reassigns
            // the field.
            PluginManager.ManagerStateChanged += OnPluginManagerStateChanged;
            if( PluginManager.Current != null )
            {
                InitializeFactory();
            }
        }

        private void OnPluginManagerStateChanged( object sender, ManagerStateEventArgs e )
        {
            if( e.ManagerAvalibale )
            {
                InitializeFactory();
            }
            else
            {
                ReleaseFactory();
            }
        }

        private void InitializeFactory()
        {
            // The as cast leaves m_factory null if the returned factory is not an ICmlFactory, and
            // the crypto methods then throw InvalidOperationException.
            m_factory = PluginManager.Current.GetClassFactory( FactoryClass.kClassGeneric, "rig://classname/cml" ) as ICmlFactory;
        }

        private void ReleaseFactory()
        {
            // Only the reference is dropped; nothing is released explicitly here.
            m_factory = null;
        }
        #endregion

        #region private members
        private static Cml s_instance = null;
        private static readonly object s_instanceLock = new object();
        private ICmlFactory m_factory;
        #endregion
    }

    /// <summary>
    /// CmlException is the base of both license exceptions, so catching it also covers the
    /// not-found and expired cases.
    /// </summary>
    [Serializable()]
    public class CmlException : Exception
    {
        public CmlException()
            : base()
        {
        }
    }

    [Serializable()]
    public sealed class CmlLicenseNotFoundException : CmlException
    {
        public CmlLicenseNotFoundException()
            : base()
        {
        }
    }

    [Serializable()]
    public sealed class CmlLicenseExpiredException : CmlException
    {
        public CmlLicenseExpiredException()
            : base()
        {
        }
    }
}
