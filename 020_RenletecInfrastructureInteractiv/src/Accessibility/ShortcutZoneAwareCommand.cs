/*
 * Wraps a target command and limits it to a set of zones. CanExecute is false without a target or
 * when the active zone ID is missing from the allowed zones; otherwise it defers to the target.
 * Execute forwards without checking the zone. OverrideParameter chooses between the caller's
 * parameter and the stored CommandParameter, and the target's CanExecuteChanged is re-raised as
 * this command's own.
 */
using System;
using System.Windows.Input;

using Renletec.Common.Prism.Services;

namespace Renletec.Infrastructure.Interactivity.Accessibility
{
    public sealed class ShortcutZoneAwareCommand : ICommand
    {
        private IZoneNavigationService m_service;
        private string[] m_allowedZones;

        public ShortcutZoneAwareCommand(IZoneNavigationService naviService, params string[] zones)
            :this(null, naviService, zones)
        { }

        public ShortcutZoneAwareCommand(ICommand targetCommand, IZoneNavigationService naviService, params string[] zones)
        {
            m_service = naviService;
            // Only a null array skips the zone check; calling without zones yields an empty array,
            // which allows no zone.
            m_allowedZones = zones;
            OverrideParameter = false;

            SetTargetCommand(targetCommand);
        }

        #region Properties

        public ICommand TargetCommand { get; private set; }
        public Object CommandParameter { get; set; }
        public bool OverrideParameter { get; set; }
        #endregion

        /// <summary>
        /// This sets OverrideParameter, so the stored parameter replaces the caller's parameter
        /// from then on.
        /// </summary>
        public void SetTargetCommand(ICommand command, Object commandParam)
        {
            CommandParameter = commandParam;
            OverrideParameter = true;
            SetTargetCommand(command);
        }

        public void SetTargetCommand(ICommand command)
        {
            // Unsubscribing from the old target stops its events from reaching this command after
            // the target is replaced.
            if (TargetCommand != null)
            {
                TargetCommand.CanExecuteChanged -= OnTargetCanExecuteChanged;
            }

            TargetCommand = command;

            if (TargetCommand != null)
            {
                TargetCommand.CanExecuteChanged += OnTargetCanExecuteChanged;
            }

            // Raise the event that our ability to execute the command has changed.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
        public bool CanExecute(object parameter)
        {
            if (TargetCommand == null)
                return false;

            // For example, with zones "A" and "B" and active zone "C", IndexOf returns -1, so the
            // result is false before the target is consulted.
            if (m_allowedZones != null && -1 == Array.IndexOf(m_allowedZones, m_service.ActiveZone.ZoneID))
                return false;

			return TargetCommand.CanExecute(OverrideParameter ? CommandParameter : parameter);
        }

        public void Execute(object parameter)
        {
            TargetCommand.Execute(OverrideParameter ? CommandParameter : parameter);
        }

        public event EventHandler CanExecuteChanged;

        private void OnTargetCanExecuteChanged(object sender, EventArgs e)
        {
            // Simply pass the event on to our subscribers.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
