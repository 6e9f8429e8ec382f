/*
 * Lets the user pick a workflow from the manager's list in a dialog; Start ends the dialog with OK
 * and Cancel ends it with Cancel. The initial selection is the requested workflow when its id is
 * found, and otherwise the manager's default workflow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Prism.Commands;

using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Common.Prism.Interactivity;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
    public class SelectWorkflowViewModel : DialogViewModel
    {
        private readonly DelegateCommand m_cmdStart;
        private readonly DelegateCommand m_cmdCancel;
        private readonly Func<Workflow, bool> m_filter;
        private readonly WorkflowManager m_manager;

        public SelectWorkflowViewModel(WorkflowManager manager, Guid defaultWorkflow) :
            this(manager, defaultWorkflow, _ => true) {
        }

        public SelectWorkflowViewModel(WorkflowManager manager, Guid defaultWorkflow, Func<Workflow, bool> filter) {
            m_manager = manager;
            m_filter = filter;

            m_cmdStart = new DelegateCommand(OnStartExecute);
            m_cmdCancel = new DelegateCommand(OnCancelExecute);

            // Both Guid.Empty and an id the manager does not know fall back to DefaultWorkflow.
            if (Guid.Empty != defaultWorkflow) {
                Workflow value;
                if (m_manager.Workflows.TryGetValue(defaultWorkflow, out value)) {
                    SelectedWorkflow = value;
                }
                else {
                    SelectedWorkflow = m_manager.DefaultWorkflow;
                }
            }
            else {
                SelectedWorkflow = m_manager.DefaultWorkflow;
            }
        }

        /// <summary>
        /// The filter is applied each time the list is enumerated, so the list reflects the
        /// manager's current workflows rather than a snapshot.
        /// </summary>
        public IEnumerable<Workflow> AvailableWorkflows => m_manager.Workflows.Values.Where(m_filter);

        public Workflow SelectedWorkflow { get; set; }
        public bool ShowWarning { get; set; }


        public System.Windows.Input.ICommand StartCommand => m_cmdStart;
        public System.Windows.Input.ICommand CancelCommand => m_cmdCancel;

        private void OnStartExecute()
        {
            EndDialog(DialogResult.OK);
        }

        private void OnCancelExecute()
        {
            EndDialog(DialogResult.Cancel);
        }
    }
}
