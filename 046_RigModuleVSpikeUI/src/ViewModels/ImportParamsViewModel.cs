/*
 * Backs an import-parameters dialog whose commands either end the dialog with OK or Cancel or
 * write a chosen unit or foam flag into a VSpikeSettings instance. Load reads all options through
 * the injected settings manager, and Save writes only the model options back. Each toggle command
 * is enabled only for a non-null argument, so a bound control cannot reach the cast in its Execute
 * handler with null.
 */
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Prism.Commands;
using Prism.Services.Dialogs;
using Rig.GeoExchange;
using System;
using System.Windows.Input;

namespace Rig.Module.VSpike.UI.ViewModels
{
    public class ImportParamsViewModel : DialogViewModel
    {
        private readonly DelegateCommand m_cmdSave;
        private readonly DelegateCommand m_cmdCancel;
        private readonly DelegateCommand<GeoUnits?> m_cmdToggleUnits;
        private readonly DelegateCommand<Boolean?> m_cmdToggleFoam;

        private readonly ISettingsManager m_settingsManager;
        /// <summary>
        /// Created once per view model and exposed as Settings, so the toggles edit the same object
        /// the dialog binds to.
        /// </summary>
        private readonly VSpikeSettings m_settings = VSpikeSettings.CreateInstance();

        public ImportParamsViewModel(ISettingsManager manager)
        {
            m_settingsManager = manager;
            m_cmdSave = new DelegateCommand(OnOKExecute);
            m_cmdCancel = new DelegateCommand(OnCancelExecute);
            m_cmdToggleUnits = new DelegateCommand<GeoUnits?>(OnToggleUnitsExecute, OnToggleUnitsCanExecute);
            m_cmdToggleFoam = new DelegateCommand<Boolean?>(OnToggleFoamExecute, ValidateBoolParams);
        }

        public VSpikeSettings Settings => m_settings;

        public ICommand SaveCommand => m_cmdSave;
        public ICommand CancelCommand => m_cmdCancel;
        public ICommand ToggleUnitsCommand => m_cmdToggleUnits;
        public ICommand ToggleFoamCommand => m_cmdToggleFoam;

        public void Load()
        {
            m_settings.Load(m_settingsManager, VSpikeSettings.Options.kAll);            
        }

        public Boolean Save()
        {
            // Only the kModel option group is written, so values loaded under other groups are not
            // persisted here.
            m_settings.Save(m_settingsManager, VSpikeSettings.Options.kModel);

            // Indicate if user must restart the program   
            return false;
        }

        private void OnOKExecute()
        {
            EndDialog(ButtonResult.OK);
        }

        private void OnCancelExecute()
        {
            EndDialog(ButtonResult.Cancel);
        }

        private Boolean OnToggleUnitsCanExecute(GeoUnits? units)
        {
            return units != null;
        }
        private void OnToggleUnitsExecute(GeoUnits? units)
        {
            // Casting a null nullable throws InvalidOperationException, which the CanExecute check
            // prevents for bound invocations.
            m_settings.Units = (GeoUnits)units;
        }

        private Boolean ValidateBoolParams(Boolean? value)
        {
            return value != null;
        }

        private void OnToggleFoamExecute(Boolean? isFoam)
        {
            m_settings.IsFoam = (Boolean)isFoam;
        }
    }
}
