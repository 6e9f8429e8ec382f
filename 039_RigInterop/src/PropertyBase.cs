/*
 * Binds a named property object to a native property, an accessor wrapper and a manager, and turns
 * native change callbacks into PropertyChanged notifications. Bind stores the three references
 * under SyncRoot, subscribes to the manager's disposal and, when the property exposes
 * IPropertyEvents, attaches a change delegate; Unbind undoes each of these. Both then raise four
 * notifications so listeners re-read read-only state, validity and value. A native change callback
 * whose tag matches the accessor's Tag is ignored, and any other reaches ExternalPropertyChange.
 * Disposing either this object or its manager unbinds it.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Renletec.Common.Utility;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public abstract class PropertyBase : InteropObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public abstract object PropertyValue { get; set; }
        internal abstract Type ComAccessorType { get; }

        /// <summary>
        /// Event arguments are built once in static fields and reused by Bind, Unbind and
        /// ExternalPropertyChange for every notification.
        /// </summary>
        protected static readonly PropertyChangedEventArgs kReadOnlyPropertyArgs = PropertyExtensions.CreateEventArgs((PropertyBase m) => m.IsReadOnly);
        protected static readonly PropertyChangedEventArgs kValidPropertyArgs = PropertyExtensions.CreateEventArgs((PropertyBase m) => m.IsValid);
        protected static readonly PropertyChangedEventArgs kValuePropertyArgs = PropertyExtensions.CreateEventArgs((PropertyBase m) => m.PropertyValue);
        protected static readonly PropertyChangedEventArgs kSelfPropertyArgs = new PropertyChangedEventArgs(string.Empty);

        private readonly object m_syncRoot = new object();
        private IProperty m_property = null;
        private IComAccessorWrapper m_accessor = null;
        private PropertyManager m_manager = null;
        private PropertyChangedDelegate m_changedDelegate = null;

        // ---------------------------------------------------------------------
        // initialisation

        protected PropertyBase(string propertyName)
        {
            Name = propertyName;
        }

        // ---------------------------------------------------------------------
        // public methods

        public string Name { get; private set; }
        public bool IsReadOnly
        {
            get
            {
                // An unbound object reports read-only, so callers see no writable value before
                // Bind or after Unbind.
                if (m_property == null)
                {
                    return true;
                }
                return m_property.isReadOnly();
            }
        }
        public virtual bool IsValid
        {
            get
            {
                lock (SyncRoot)
                {
                    // Valid only while bound and while the accessor itself reports valid; the lock
                    // keeps these fields consistent against concurrent Bind and Unbind.
                    return m_property != null && m_accessor != null && m_accessor.IsValid;
                }
            }
        }

        // ---------------------------------------------------------------------
        // protected methods

        /// <summary>
        /// If you need to lock when you do something then you should use this object as a
        /// lock object.
        /// </summary>
        protected object SyncRoot
        {
            get { return m_syncRoot; }
        }

        /// <summary>
        /// Raises the PropertyChanged event on the current object.
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        internal virtual bool Bind(IProperty property, IComAccessorWrapper accessor, PropertyManager manager)
        {
            PropertyChangedEventHandler eventHandler;
            lock (SyncRoot)
            {
                m_property = property;
                m_accessor = accessor;
                m_manager = manager;
                // Subscribing here lets the manager's disposal call Unbind, which releases this
                // object's references to the property, accessor and manager.
                m_manager.PropertyManagerDisposed += OnPropertyManagerDisposed;
                IPropertyEvents events = property as IPropertyEvents;
                if (events != null)
                {
                    // The delegate is kept in a field so Unbind can detach the same instance; a
                    // property without IPropertyEvents leaves it null and Unbind skips detaching.
                    m_changedDelegate = OnPropertyChanged;
                    events.attachPropertyChanged(m_changedDelegate);
                }
            }
            // Handlers are copied and invoked after the lock is released, so listener code does
            // not run while SyncRoot is held.
            eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, kReadOnlyPropertyArgs);
                eventHandler(this, kValidPropertyArgs);
                eventHandler(this, kValuePropertyArgs);
                eventHandler(this, kSelfPropertyArgs);
            }
            return true;
        }
        public virtual void Unbind()
        {
            lock (SyncRoot)
            {
                if (m_changedDelegate != null)
                {
                    (m_property as IPropertyEvents)?.detachPropertyChanged(m_changedDelegate);
                    m_changedDelegate = null;
                }
                if (m_manager != null)
                {
                    m_manager.PropertyManagerDisposed -= OnPropertyManagerDisposed;
                }
                if (m_accessor != null)
                {
                    // The accessor is unbound before the references are cleared; nulling the
                    // fields makes IsValid false and IsReadOnly true.
                    m_accessor.Unbind();
                }
                m_property = null;
                m_accessor = null;
                m_manager = null;
            }
            // Listeners are told only after the state is cleared, so they read the unbound values.
            PropertyChangedEventHandler eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, kReadOnlyPropertyArgs);
                eventHandler(this, kValidPropertyArgs);
                eventHandler(this, kValuePropertyArgs);
                eventHandler(this, kSelfPropertyArgs);
            }
        }

        // ---------------------------------------------------------------------
        // event handlers

        private void OnPropertyManagerDisposed(object sender, EventArgs e)
        {
            Unbind();
        }
        private void OnPropertyChanged(IProperty property, IntPtr tag)
        {
            // Callbacks arriving after Unbind are dropped here; the accessor is checked again
            // inside the lock because Unbind may run in between.
            if (!IsValid)
            {
                return;
            }
            lock (SyncRoot)
            {
                // compare the tag against our last known value - if they match then
                // is self-inflicted change, otherwise it's an external change
                if (m_accessor == null || m_accessor.Tag == tag)
                {
                    return;
                }
            }
            // Called outside the lock, so an override of ExternalPropertyChange runs without
            // holding SyncRoot.
            ExternalPropertyChange();
        }

        // ---------------------------------------------------------------------
        // dispose

        protected sealed override void Dispose(Boolean disposing)
        {
            // The disposing flag is not consulted; an object that is still valid is unbound, which
            // detaches callbacks and the manager subscription.
            if (IsValid)
            {
                Unbind();
            }
        }

        // ---------------------------------------------------------------------
        // protected methods

        /// <summary>
        /// One or more attributes on the model changed outside of this process. In response
        /// to this, raise the property changed notification for the property value.
        /// </summary>
        protected virtual void ExternalPropertyChange()
        {
            // Only the value notification is raised; read-only and validity notifications come
            // from Bind and Unbind.
            RaisePropertyChanged(kValuePropertyArgs);
        }
    }
}
