/*
 * Adapts WPF command invocation to the input-handler context: CanExecute and Execute both refresh
 * the inherited event properties from the command parameter before calling the subclass's
 * OnCanExecute or OnExecute. For a DependencyObject parameter, the device and wheel delta come
 * from its ExtendedProperties attached values; otherwise the primary mouse is used. A mouse device
 * is preferred over a stylus.
 */
#pragma warning disable 1591

using System;
using System.Windows;
using System.Windows.Input;

namespace Renletec.Common.Utility.Windows.Input
{
    public abstract class InputHandlerCommand : InputHandlerContext, ICommand
    {
        #region Public Events

        public event EventHandler CanExecuteChanged;

        #endregion //Public Events

        #region Constructors

        /// <summary>
        /// Reset here so the properties hold their reset values before the first CanExecute or
        /// Execute call.
        /// </summary>
        protected InputHandlerCommand()
        {
            ResetEventProperties();
        }

        #endregion //Constructor

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Refreshed here as in Execute, so OnCanExecute reads properties for this parameter
            // rather than ones left by an earlier call.
            UpdateEventProperties(parameter);
            return OnCanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            UpdateEventProperties(parameter);
            OnExecute(parameter);
        }

        #endregion //ICommand Members

        #region Protected Methods

        protected abstract bool OnCanExecute(object target);

        protected abstract void OnExecute(object target);

        /// <summary>
        /// Subclasses call this when their OnCanExecute result may change, so command sources query
        /// CanExecute again; the handler is copied to a local so an unsubscribe between the check
        /// and the call cannot null it.
        /// </summary>
        protected void RaiseCanExecutedChanged()
        {
            var eventHandler = CanExecuteChanged;

            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        #endregion //Protected Methods

        #region Internal Methods

        internal void UpdateEventProperties(object target)
        {
            // Reset first so that when no mouse or stylus is found below, only the values
            // ResetEventProperties sets remain.
            ResetEventProperties();

            MouseDevice mouseDevice = null;
            StylusDevice stylusDevice = null;

            if (target is DependencyObject)
            {
                DependencyObject dependencyObject = target as DependencyObject;

                var inputDevice = ExtendedProperties.GetLastUsedInputDevice(dependencyObject);

                mouseDevice = inputDevice as MouseDevice;
                stylusDevice = inputDevice as StylusDevice;

                WheelDelta = ExtendedProperties.GetMouseWheelDelta(dependencyObject);
            }
            else
            {
                // A non-DependencyObject parameter has no attached properties, so the primary
                // mouse is assumed and WheelDelta keeps its reset value.
                mouseDevice = Mouse.PrimaryDevice;
            }

            // A recorded device that is neither mouse nor stylus, or none at all, leaves capture
            // target, device and position unassigned.
            if (mouseDevice != null)
            {
                UpdateEventPropertiesFromMouse(target as IInputElement, mouseDevice);
            }
            else if (stylusDevice != null)
            {
                UpdateEventPropertiesFromStylus(target as IInputElement, stylusDevice);
            }
        }

        private void UpdateEventPropertiesFromMouse(IInputElement inputElement, MouseDevice device)
        {
            CaptureTarget = inputElement;
            Device = device;

            // Device and CaptureTarget are set even on this path; a string parameter, for example,
            // gives a null element, so EventPosition keeps its reset value.
            if (inputElement == null || device == null) return;

            EventPosition = device.GetPosition(inputElement);
        }

        private void UpdateEventPropertiesFromStylus(IInputElement inputElement, StylusDevice device)
        {
            CaptureTarget = inputElement;
            Device = device;

            if (inputElement == null || device == null) return;

            EventPosition = device.GetPosition(inputElement);
        }

        #endregion //Internal Methods
    }
}

#pragma warning restore 1591
