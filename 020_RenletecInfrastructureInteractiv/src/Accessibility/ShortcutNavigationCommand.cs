/*
 * An ICommand that, whenever executed, asks the zone navigation service to navigate to the zone ID
 * fixed at construction and ignores the command parameter.
 */
using System;
using System.Windows.Input;

using Renletec.Common.Prism.Services;

namespace Renletec.Infrastructure.Interactivity.Accessibility
{
    public sealed class ShortcutNavigationCommand : ICommand
    {
        private string m_zoneID;
        private IZoneNavigationService m_naviService;

        public ShortcutNavigationCommand(string zoneID, IZoneNavigationService service)
        {
            m_zoneID = zoneID;
            m_naviService = service;
        }

        /// <summary>
        /// It is always executable, so CanExecuteChanged is never raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_naviService.RequestNavigate(m_zoneID);
        }

        public event EventHandler CanExecuteChanged;
    }
}
