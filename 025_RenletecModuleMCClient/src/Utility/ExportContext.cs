using Renletec.Common.Params;
using Renletec.Common.Prism.Interactivity;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.DAL.Xml;
using Renletec.Infrastructure.Converters;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Renletec.MC.Common;
using Renletec.Module.MC.Client.Converters;
using Renletec.Module.MC.Client.Resources;
using Renletec.Module.MC.Client.Services;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Renletec.Module.MC.Client.Utility
{
    /// <summary>
    /// Defines an extended exchange context.
    /// </summary>
    class ExportContext : ExchangeContext
    {
        #region Constructors

        public ExportContext()
            : base()
        {
            // The exchange layer must not open its own transaction, because
            // ExportHelper.BeginExport and EndExport control the production and workflow
            // transactions.
            UseTransactionIsolation = false; // This forces exchange layer to handle transactions manually.
        }

        #endregion

        #region Fields

        /// <summary>
        /// Current production data to be exchanged.
        /// </summary>
        public IEnumerable<ExchangeDataLocator> Data;

        /// <summary>
        /// Full qualified export file name.
        /// </summary>
        public string ExportFile;

        /// <summary>
        /// Email recipients for notification.
        /// </summary>
        public string EmailAddresses;

        /// <summary>
        /// Notification flag for data-exchange results.
        /// </summary>
        public bool SendEmail;

        /// <summary>
        /// Exchange metadata block.
        /// </summary>
        public ExchangeMetaData Metadata;

        /// <summary>
        /// Exchange operation estimation (or results).
        /// </summary>
        public ExchangeStatistics Statictics;

        /// <summary>
        /// Operation execution error.
        /// </summary>
        public Exception Error;

        /// <summary>
        /// Client new to original UID map for gathered production items.
        /// </summary>
        public IDictionary<Guid, Guid> UidMap;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a boolean value that determines whether estimation has been.
        /// </summary>
        /// <remarks>
        /// Cancelation can be either ideally by setting <see langword="null"/> value to this property, or by collecting estimation statistics.
        /// </remarks>
        public bool IsCanceled
        {
            // A missing statistics object counts as cancelled. BeginExport sets empty statistics,
            // not null, when no pair qualifies.
            get { return Statictics == null; }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether an exception has aroused or not.
        /// </summary>
        public bool IsError
        {
            get { return Error != null; }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether estimation context has defined data or not.
        /// </summary>
        public bool HasData
        {
            // Any() enumerates Data, which may be a lazy or disposable sequence.
            get { return Data != null && System.Linq.Enumerable.Any(Data); }
        }

        /// <summary>
        /// Gets a boolean value that determines whether operation has suceeded or not.
        /// </summary>
        public bool Succeeded
        {
            // Success needs no error, statistics present and at least one data item.
            get { return !IsError && !IsCanceled && HasData; }
        }

        #endregion
    }

    static class WorkflowExtensions
    {
        public static bool IsPCCWorkflow(this Workflow value)
        {
            // An empty uid is never a PCC workflow, even if a configured client workflow uid were
            // empty.
            return value.Uid != Guid.Empty
                && (value.Uid == DatabaseParams.MillCenterClientWF
                    || value.Uid == DatabaseParams.PrintCenterClientWF);
        }

        public static bool IsPCSWorkflow(this Workflow value)
        {
            return !IsPCCWorkflow(value);
        }

        /// <summary>
        /// Non-PCC workflows start in state 102. The MillCenter client workflow starts in 50, and
        /// any other PCC workflow in 51.
        /// </summary>
        public static int GetInitialPCCState(this Workflow value)
        {
            if (!IsPCCWorkflow(value))
                return 102;

            return value.Uid == DatabaseParams.MillCenterClientWF
                      ? 50
                      : 51;
        }

        public static Workflow SelectWorkflow(this ContextViewModel viewModel, Guid uidWorkflow, DialogRequest uiRequest, bool showDialog)
        {
            WorkflowManager manager = viewModel.Context.WorkflowManager;
            // An unknown uid falls back to the MillCenter client workflow. The warning is shown
            // only if no selector was going to appear, and the selector is then forced.
            if (!manager.Workflows.ContainsKey(uidWorkflow))
            {
                // Falls back to the MillCenter client workflow and forces the selector.
                uidWorkflow = DatabaseParams.MillCenterClientWF;
                if (!showDialog)
                    viewModel.InteractionService.SafeShowMessage(Messages.ID_W_NO_MC_WORKFLOW, MessageBoxButton.OK, MessageBoxImage.Warning);

                showDialog = true;
            }

            if (!showDialog)
                return manager.Workflows[uidWorkflow];

            SelectWorkflowViewModel selector = new SelectWorkflowViewModel(manager, uidWorkflow, IsPCCWorkflow);
            // A dialog result of 0 means cancel, which returns null. The selector offers only
            // workflows that pass IsPCCWorkflow.
            return uiRequest.ShowDialog(selector) == DialogResult.Cancel ? null : selector.SelectedWorkflow;
        }
    }
}
