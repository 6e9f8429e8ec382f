/*
 * Holds plain settings objects for an exchange: an archive description that pairs statistics with
 * metadata, and the conflict policy chosen for each entity kind. Neither type does work of its
 * own; both only carry values between callers and the services that read them.
 */
using Renletec.DAL.IO;
using System;

namespace Renletec.DAL.Services
{
    /// <summary>
    /// Immutable after construction: both properties have private setters and are set only by the
    /// constructor, which stores the arguments as given, including null.
    /// </summary>
    public class ExchangeArchiveInfo
    {
        public ExchangeArchiveInfo(ExchangeStatistics stats, ExchangeMetaData meta)
        {
            Statistics = stats;
            Metadata = meta;
        }

        public ExchangeStatistics Statistics { get; private set; }
        public ExchangeMetaData Metadata { get; private set; }
    }

    public class ExchangeConflictActions
    {
        public ExchangeConflictActions()
        {
            // A new instance uses OverwriteWhenNewer for every entity kind except productions,
            // which default to Skip; FallbackWorkflow starts as Guid.Empty.
            ClientAction = ConflictResolutionAction.OverwriteWhenNewer;
            OrderAction = ConflictResolutionAction.OverwriteWhenNewer;
            AttachmentAction = ConflictResolutionAction.OverwriteWhenNewer;
            MeasurementAction = ConflictResolutionAction.OverwriteWhenNewer;
            ProductionAction = ConflictResolutionAction.Skip;
            FallbackWorkflow = Guid.Empty;
        }

        public ConflictResolutionAction ClientAction { get; set; }
        public ConflictResolutionAction OrderAction { get; set; }
        public ConflictResolutionAction AttachmentAction { get; set; }
        public ConflictResolutionAction MeasurementAction { get; set; }
        public ConflictResolutionAction ProductionAction { get; set; }
        public Guid FallbackWorkflow { get; set; }
    }
}
