/*
 * Exposes one print command that, on each execution, builds a fresh PrintViewModel from the
 * services given at construction and shows it in the report dialog through the interactivity
 * service. The services are only stored here and passed on unchanged; the one value read is the
 * product ID, which sets the view model's edition flag. The view model is disposed once ShowDialog
 * returns.
 */
using System.Windows.Input;
using Prism.Commands;
using Renletec.Common.Params;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.DAL.Models;
using Renletec.Infrastructure;
using Renletec.Module.Print.Resources;
using Renletec.Module.Print.Views;
using Renletec.Services;

namespace Renletec.Module.Print.ViewModels
{
    /// <summary>
    /// The print command of the command bars: opens the report dialog on the current context and
    /// the search results. The SE edition reports on the selected item only.
    /// </summary>
    public class PrintOperationsViewModel
    {
        private readonly ContextManager m_context;
        private readonly IApplicationService m_appService;
        private readonly IInteractivityService m_interactivityService;
        private readonly ISettingsManager m_settingsManager;
        private readonly ILibrarian m_librarian;
        private readonly ISearchResultProvider m_searchResultProvider;

        /// <summary>
        /// searchResultProvider is optional; when none is given it stays null and is handed on as
        /// null to each PrintViewModel.
        /// </summary>
        public PrintOperationsViewModel(ContextManager context, IApplicationService appService, IInteractivityService interactivityService,
            ISettingsManager settingsManager, ILibrarian librarian, ISearchResultProvider searchResultProvider = null)
        {
            m_context = context;
            m_appService = appService;
            m_interactivityService = interactivityService;
            m_settingsManager = settingsManager;
            m_librarian = librarian;
            m_searchResultProvider = searchResultProvider;
            // Built without a can-execute check, so the command is always enabled.
            PrintCommand = new DelegateCommand(OnPrintExecute);
        }

        public ICommand PrintCommand { get; }

        /// <summary>The dialog's view model lives as long as the dialog.</summary>
        private void OnPrintExecute()
        {
            // The flag is true only when the running product is TaltefenSE, and it is checked
            // again at each execution rather than once at construction.
            using (var viewModel = new PrintViewModel(m_context, m_appService, m_interactivityService, m_settingsManager, m_librarian,
                m_appService.ProductID == Products.Guids.TaltefenSE, m_searchResultProvider))
            {
                m_interactivityService.ShowDialog(Strings.ID_REPORTS, viewModel, typeof(PrintView), DialogResult.Cancel,
                    ShowDialogFlags.EnableCloseButton | ShowDialogFlags.Resizable);
            }
        }
    }
}
