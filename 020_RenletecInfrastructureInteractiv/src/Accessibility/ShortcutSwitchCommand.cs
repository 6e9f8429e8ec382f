/*
 * Routes one shortcut to a different command depending on the active zone: commands are registered
 * per zone ID, and Execute reads the active zone from the navigation service at call time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Renletec.Common.Prism.Services;

namespace Renletec.Infrastructure.Interactivity.Accessibility
{
    public sealed class ShortcutSwitchCommand : ICommand
    {
        private IZoneNavigationService m_service;
        private readonly Dictionary<string, ICommand> m_cmdMap = new Dictionary<string, ICommand>();

        public ShortcutSwitchCommand(IZoneNavigationService service)
        {
            m_service = service;
        }

        public void RegisterCommand(string zoneID, ICommand command)
        {
            // Dictionary.Add throws if the same zone ID is registered twice.
            m_cmdMap.Add(zoneID, command);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // If no command is registered for the active zone, or that command cannot execute,
            // nothing happens.
            if (m_cmdMap.TryGetValue(m_service.ActiveZone.ZoneID, out ICommand cmd))
            {
                if (cmd.CanExecute(parameter))
                    cmd.Execute(parameter);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
