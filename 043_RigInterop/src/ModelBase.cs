using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Renletec.Common.Utility;
using Rig.Interop.Com;
using Rig.Interop.Core;

namespace Rig.Interop
{
    /// <summary>
    /// The abstract base class for all models within Rig.
    /// </summary>
    public abstract class ModelBase : RigObject, INotifyPropertyChanged
    {
        // Needed to hold onto the delegate so that GC collection does not occur.
        private NotificationDelegate m_notification = null;

        /// <summary>
        /// Resets the model.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Initializes a new instance of the model with the specified model type.
        /// </summary>
        /// <param name="modelType">The model type.</param>
        protected ModelBase(string modelType)
        {
            ModelType = modelType;
            // Subscribing before checking Current lets a manager that starts later still create
            // the model. The static event keeps this instance reachable until the handler is
            // removed.
            ModelManager.ManagerStateChanged += ManagerStateChanged;
            if (ModelManager.Current != null)
            {
                // This runs from the base constructor, before any derived constructor body.
                ModelManager.Current.CreateModel(this, ModelType);
            }
        }

        /// <summary>
        /// Gets the property manager.
        /// </summary>
        /// <value>The properties.</value>
        public PropertyManager Properties { get; private set; }

        /// <summary>
        /// Gets the type of the model.
        /// </summary>
        /// <value>The type of the model.</value>
        internal string ModelType { get; private set; }

        /// <summary>
        /// Updates the model.
        /// </summary>
        public void Update()
        {
            // This does nothing when nothing is bound or the object is not IUpdatable. update runs
            // only when needUpdate reports true.
            IUpdatable updatable = ComPointer as IUpdatable;
            if (updatable != null && updatable.needUpdate())
                updatable.update();
        }

        /// <summary>
        /// Binds the specified COM object.
        /// </summary>
        /// <param name="comObject">The COM object.</param>
        /// <param name="controlLifetime">Whether this instance should control the life time of the interop object.</param>
        public override void Bind(IObject comObject, bool controlLifetime)
        {
            base.Bind(comObject, controlLifetime);
            // The cast yields null when the object does not implement IPropertyManager.
            Properties = new PropertyManager((comObject as IPropertyManager));
            var supportsNotification = comObject as ISupportsNotificationEvents;
            if (supportsNotification != null)
            {
                // The field also supplies the exact instance that Unbind later detaches.
                m_notification = InternalNotification;
                supportsNotification.attachNotification(m_notification);
            }
        }

        /// <summary>
        /// Unbinds this instance.
        /// </summary>
        public override void Unbind()
        {
            // m_notification is set only when Bind found ISupportsNotificationEvents, so the cast
            // holds. Detaching must happen before base.Unbind, while the COM object is still
            // bound, and with the same delegate instance that was attached.
            if (m_notification != null)
            {
                ((ISupportsNotificationEvents)ComPointer).detachNotification(m_notification);
                m_notification = null;
            }
            if (Properties != null)
            {
                Properties.Dispose();
                Properties = null;
            }
            base.Unbind();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            ModelManager.ManagerStateChanged -= ManagerStateChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the ManagerStateChanged event of the ModelManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ManagerStateEventArgs"/> instance containing the event data.</param>
        private void ManagerStateChanged(object sender, ManagerStateEventArgs args)
        {
            // When the manager goes away the model disposes itself and force-releases its COM
            // object. When the manager comes back, a new native model is created for this same
            // instance.
            if (!args.ManagerAvalibale)
            {
                // Held in a local so the COM object can still be released after Dispose has run.
                Object obj = ComPointer;
                Dispose();
                if (obj != null)
                {
                    // FinalReleaseComObject drops the runtime wrapper's count to zero, so any
                    // other managed reference to the same wrapper becomes unusable.
                    Marshal.FinalReleaseComObject(obj);
                    obj = null;
                }
            }
            else
            {
                ModelManager.Current.CreateModel(this, ModelType);
            }
        }

        /// <summary>
        /// Forwards a notification from the COM object.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        private void InternalNotification(object source, IntPtr message, NotificationSeverity severity)
        {
            // Handlers get this model as sender, not the native source.
            Notification?.Invoke(this, new NotificationEventArgs(message, severity));
        }

        /// <summary>
        /// Occurs when [notification].
        /// </summary>
        public event EventHandler<NotificationEventArgs> Notification;

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Sends the notification that a property has cchanged
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected void NotifyPropertyChanged([CallerMemberName]String propertyName = null)
        {
            // CallerMemberName fills in the calling member's name. An explicit null reaches WPF
            // binding as "all properties changed".
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sends the notification that a property has changed.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        protected void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            NotifyPropertyChanged(propertyExpression.GetPropertyName());
        }
    }
}
