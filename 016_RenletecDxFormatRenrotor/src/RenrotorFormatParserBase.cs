/*
 * Imports one client, and optionally its attachment files, from a line-based text file whose
 * layout a derived class validates and parses. The whole stream is read into memory as code page
 * 1252 lines, capped at 1 MiB, and the same line list is handed to every abstract hook.
 * ReadArchiveInfo only validates and counts. Read imports inside one transaction: it reuses a
 * matching stored client's identity, imports attachments under non-clashing names, and reports
 * progress. Read rolls back when cancelled or on any exception. CreateContext builds the services
 * Read relies on from the container.
 */
using Renletec.Common.Data;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Renletec.DxFormat.Renrotor
{
    public abstract class RenrotorFormatParserBase : IExchangeFormatReader, IExchangeFormat, IExchangeImportExtension
    {
        /// <summary>
        /// 1 MiB (1,048,576 bytes). Longer streams are rejected before copying, which also keeps
        /// the Int32 cast of Length in ReadAllLines in range.
        /// </summary>
        private const Int64 kMaxLength = 1024 * 1024;
        /// <summary>
        /// When the search schema is older than 1.5, CreateContext asks the user whether to go on
        /// with the import.
        /// </summary>
        private static readonly Version kMinSearchVersion = new Version(1, 5);
        private static readonly System.Text.Encoding kDefaultEncoding = System.Text.Encoding.GetEncoding(1252);

        public abstract String Uri { get; }
        public abstract String FormatName { get; }
        /// <summary>
        /// CreateContext dereferences this without a null check, so it has to be assigned before
        /// that call.
        /// </summary>
        internal IContainerProvider Container { get; set; }

        protected abstract ExchangeMetaData ReadMetadata(IList<String> data, FileInfo fileInfo);

        protected abstract Boolean IsValidData(IList<String> data);

        /// <summary>
        /// May return null. ValidateData and Read both treat null as zero attachments.
        /// </summary>
        protected abstract List<AttachmentInfo> GetAttachmentPath(IList<String> data, FileInfo fileInfo);

        protected abstract ClientEntity ReadClient(IList<String> data, FileInfo fileInfo, ExchangeContext ctx);

        public virtual String FileExtensions => ".txt";

        /// <summary>
        /// Validates and counts without opening a transaction. An invalid file surfaces as a
        /// FileFormatException thrown by ValidateData.
        /// </summary>
        public virtual ExchangeArchiveInfo ReadArchiveInfo(Stream archive)
        {
            if(archive == null)
                throw new ArgumentNullException(nameof(archive));

            var fileInfo = GetFileInfo(archive);
            var data = ReadAllLines(archive);

            return new ExchangeArchiveInfo(ValidateData(data, fileInfo), ReadMetadata(data, fileInfo));
        }

        public virtual ExchangeStatistics Read(Stream archive, ExchangeContext context)
        {
            if(archive == null)
                throw new ArgumentNullException(nameof(archive));
            if(context == null)
                throw new ArgumentNullException(nameof(context));

            var fileInfo = GetFileInfo(archive);
            var data = ReadAllLines(archive);

            // validate
            if(!IsValidData(data))
                throw new FileFormatException();

            context.Progress(0);

            // Paths are collected only when attachments will be imported. Otherwise attachments
            // stays null and TotalAttachments is 0.
            var attachments = context.Options.HasFlag(ExchangeOptions.ImportAttachments) ? GetAttachmentPath(data, fileInfo) : null;

            var statistics = new ExchangeStatistics { TotalClients = 1, TotalAttachments = (UInt32)(attachments?.Count ?? 0) };

            var step = 1;
            // step is post-incremented later, so the reports run 1, 1, 2, 3 and so on. With a
            // Total of 4 the milestone count is 6.
            var milestones = (Int32)statistics.Total + 2;

            // Returning here happens before BeginTransaction, so there is nothing to roll back.
            if(!context.Progress(step, milestones))
                return null;

            // Each later Progress call overwrites this. The commit-or-rollback choice rests on the
            // value left by the final Progress(100).
            var cancel = false;

            try
            {
                context.BeginTransaction();

                // import client
                var client = ReadClient(data, fileInfo, context);

                // A match makes the parsed client take over the stored record's identity, so
                // Import targets that record. Its TechnicalNotes are loaded and carried over so
                // they replace what ReadClient set.
                var similarClient = FindSimillarClient(client, context);

                if(similarClient != null)
                {
                    client.Uid = similarClient.Uid;
                    client.Id = similarClient.Id;
                    client.SourceId = similarClient.SourceId;

                    var existingClient = InstanceOf<ClientEntity>.Create();
                    existingClient.Load(similarClient.Uid, context.ClientDAService);

                    client.TechnicalNotes = existingClient.TechnicalNotes;
                }

                cancel = !context.Progress(step++, milestones);

                // A false return means the configured client conflict action kept the import from
                // applying. It is counted as a conflict.
                if(context.ExchangeDAService.Import(client, null, context.ConflictResolution.ClientAction))
                {
                    statistics.ProcessedClients++;
                }
                else
                {
                    statistics.ConflictedClients++;
                }

                statistics.LastClient = client.Uid;

                cancel = !context.Progress(step++, milestones);

                // import attachments
                if(attachments != null && context.Options.HasFlag(ExchangeOptions.ImportAttachments))
                {
                    // All of the client's stored attachments are fetched once, up front. They are
                    // the list AdjustAttachmentName checks names against.
                    var existingItems = context.AttachmentDAService.LoadAttachments(client.Uid, null);
                    var existing = existingItems.FetchRange(0, existingItems.FetchCount());

                    foreach(var i in attachments)
                    {
                        // Null when the file no longer exists. The entry is skipped, but its
                        // progress step is still reported.
                        var attachment = CreateAttachment(client, i);

                        if(attachment != null)
                        {
                            try
                            {
                                AdjustAttachmentName(attachment, existing);

                                if(context.ExchangeDAService.Import(attachment, attachment.Data, context.ConflictResolution.AttachmentAction))
                                {
                                    statistics.ProcessedAttachments++;
                                }
                                else
                                {
                                    statistics.ConflictedAttachments++;
                                }
                            }
                            finally
                            {
                                // This runs in finally, so it happens even when Import throws for
                                // this attachment.
                                attachment.AsyncDisposeLob();
                            }
                        }

                        cancel = !context.Progress(step++, milestones);
                    }
                }

                cancel = !context.Progress(100);

                if(cancel)
                {
                    context.RollbackTransaction();
                }
                else
                {
                    context.CommitTransaction();
                }
            }
            catch(Exception)
            {
                context.RollbackTransaction();
                throw;
            }

            // Null tells the caller that the import was cancelled, matching the early return
            // above.
            return cancel ? null : statistics;
        }

        /// <summary>
        /// Pairs the source file to open with the name the attachment is stored under.
        /// </summary>
        protected struct AttachmentInfo
        {
            public String FilePath;
            public String Name;
        }

        /// <summary>
        /// Reading Length requires a seekable stream. An empty stream yields an empty list.
        /// ReadLine splits on CR, LF or CRLF, and a final line break adds no empty line.
        /// </summary>
        private static IList<String> ReadAllLines(Stream archive)
        {
            if(archive.Length > kMaxLength) // check for exceptional file length
                throw new FileFormatException("Archive too big.");

            using(new ScopedStreamState(archive))
            {
                var memStream = new MemoryStream((Int32)archive.Length);

                archive.CopyTo(memStream);
                memStream.Position = 0;

                using(var reader = new StreamReader(memStream, kDefaultEncoding))
                {
                    var lines = new List<String>(128);

                    while(!reader.EndOfStream)
                    {
                        lines.Add(reader.ReadLine());
                    }

                    return lines;
                }
            }
        }

        /// <summary>
        /// Only a FileStream whose path exists yields a FileInfo. Any other stream gives null,
        /// which every hook receiving fileInfo must accept.
        /// </summary>
        private static FileInfo GetFileInfo(Stream archive)
        {
            if(archive is FileStream fileStream)
            {
                var path = fileStream.Name;

                if(File.Exists(path))
                {
                    return new FileInfo(path);
                }
            }

            return null;
        }

        /// <summary>
        /// Throws instead of returning when IsValidData fails. Otherwise it counts one client and
        /// however many attachment paths GetAttachmentPath returns.
        /// </summary>
        protected virtual ExchangeStatistics ValidateData(IList<String> data, FileInfo fileInfo)
        {
            if(!IsValidData(data))
            {
                throw new FileFormatException();
            }

            var attachments = GetAttachmentPath(data, fileInfo);

            return new ExchangeStatistics { TotalClients = 1, TotalAttachments = (UInt32)(attachments?.Count ?? 0) };
        }

        /// <summary>
        /// Every call assigns a fresh Guid, so the same file parsed twice gives two identities
        /// unless Read later replaces them with a stored match. File timestamps are used only when
        /// fileInfo is available.
        /// </summary>
        protected static void InitializeIdentity(ClientEntity client, String extRecordId, String extSystemName, String sourceId, FileInfo fileInfo)
        {
            client.Uid = Guid.NewGuid();
            client.SourceId = sourceId;
            client.Id = client.CreateId();

            if(fileInfo != null)
            {
                client.CreationInfo.SetCreation(extRecordId, extSystemName, fileInfo.CreationTime);
                client.CreationInfo.SetModification(extRecordId, extSystemName, fileInfo.LastWriteTime);
            }
            else
            {
                client.CreationInfo.SetCreation(extRecordId, extSystemName);
            }
        }

        /// <summary>
        /// Returns null for a missing file. On success the attachment holds a read-only FileStream,
        /// which the caller has to release. It also copies the client's creation user and machine
        /// and the file's creation time.
        /// </summary>
        protected static AttachmentEntity CreateAttachment(ClientEntity client, AttachmentInfo info)
        {
            if(!File.Exists(info.FilePath))
            {
                return null;
            }

            var attachment = InstanceOf<AttachmentEntity>.Create();

            attachment.InitNew(client.Uid);
            attachment.CreationInfo.SetCreation(client.CreationInfo.CreationUser, client.CreationInfo.CreationMachine, File.GetCreationTime(info.FilePath));

            attachment.Uid = Guid.NewGuid();
            attachment.SourceId = client.SourceId;

            attachment.Name = info.Name;
            attachment.Extension = Path.GetExtension(info.FilePath);
            attachment.IsModelRelevant = true;

            attachment.Data = new FileStream(info.FilePath, FileMode.Open, FileAccess.Read);

            return attachment;
        }

        /// <summary>
        /// Candidates come from name plus birthdate. A candidate is accepted only when its creation
        /// user and machine also equal the client's, ignoring case. The first such candidate wins,
        /// and null means no match or no search service.
        /// </summary>
        private static ClientSearchItem FindSimillarClient(ClientEntity client, ExchangeContext context)
        {
            if(context.SearchService == null)
                return null;

            var existings = context.SearchService.SearchClientIdentity(client.FirstName, client.LastName, client.Birthdate, null, false, null);
            var existingsCount = existings.FetchCount();

            if(existingsCount == 0)
                return null;

            // FetchCount comes first so that FetchRange can load every hit in one call.
            var existingsList = existings.FetchRange(0, existingsCount);

            foreach(var se in existingsList)
            {
                if(String.Equals(client.CreationInfo.CreationUser, se.CreationUser, StringComparison.OrdinalIgnoreCase) &&
                    String.Equals(client.CreationInfo.CreationMachine, se.CreationMachine, StringComparison.OrdinalIgnoreCase))
                {
                    return se;
                }
            }

            return null;
        }

        /// <summary>
        /// Appends " (n)" until no existing name matches, ignoring case. For example, with "Scan"
        /// and "scan (1)" stored, the name "Scan" is tried as "Scan (1)", which matches, and then
        /// becomes "Scan (2)".
        /// </summary>
        private static void AdjustAttachmentName(AttachmentEntity target, IEnumerable<AttachmentItem> existing)
        {
            var unique = !existing.Where(ai => ai.Name.Equals(target.Name, StringComparison.OrdinalIgnoreCase)).Any();

            if(unique)
                return;

            var baseName = target.Name;
            var seq = 1;

            while(!unique)
            {
                target.Name = String.Format("{0} ({1})", baseName, seq);

                unique = !existing.Where(ai => ai.Name.Equals(target.Name, StringComparison.OrdinalIgnoreCase)).Any();

                seq++;
            }
        }

        #region IExchangeImportExtension Members

        public virtual String DisplayName => FormatName;

        public virtual ResolutionFlags DisableActions => ResolutionFlags.OrderAction | ResolutionFlags.AttachmentAction | ResolutionFlags.ProductionAction;

        public virtual ExchangeOptions DisableOptions => ExchangeOptions.ImportProductions;

        /// <summary>
        /// Returns null when the user answers No to the schema warning. Each service left
        /// unregistered in the container stays null on the context.
        /// </summary>
        public virtual ExchangeContext CreateContext()
        {
            if(Container.IsRegistered<IDBConnectionService>() && Container.TryResolve<IDBConnectionService>().GetSchemaVersion(RenletecDatabaseSchema.Search) < kMinSearchVersion)
            {
                var mr = Container.TryResolve<IInteractivityService>().SafeShowMessage(Resources.Messages.ID_W_IMPORT_DBVERSION, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

                if(MessageBoxResult.No == mr)
                    return null;
            }

            return new ExchangeContext
            {
                ClientDAService = Container.IsRegistered<IClientDAService>() ? Container.Resolve<IClientDAService>() : null,
                OrderDAService = Container.IsRegistered<IOrderDAService>() ? Container.Resolve<IOrderDAService>() : null,
                ProductionDAService = Container.IsRegistered<IProductionDAService>() ? Container.Resolve<IProductionDAService>() : null,
                MeasurementDAService = Container.IsRegistered<IMeasurementDAService>() ? Container.Resolve<IMeasurementDAService>() : null,
                AttachmentDAService = Container.IsRegistered<IAttachmentDAService>() ? Container.Resolve<IAttachmentDAService>() : null,
                ExchangeDAService = Container.IsRegistered<IExchangeDAService3>() ? Container.Resolve<IExchangeDAService3>() : null,
                SearchService = Container.IsRegistered<ISearchService2>() ? Container.Resolve<ISearchService2>() : null
            };
        }

        /// <summary>
        /// Clears only the ImportProductions bit. ImportAttachments | ImportProductions becomes
        /// ImportAttachments.
        /// </summary>
        public virtual ExchangeOptions OverrideOptions(ExchangeOptions options)
        {
            return options & ~ExchangeOptions.ImportProductions;
        }

        /// <summary>
        /// Mutates the passed object in place, forcing the order, attachment and production
        /// conflict actions to Ignore.
        /// </summary>
        public virtual void OverrideActions(ExchangeConflictActions actions)
        {
            actions.OrderAction = ConflictResolutionAction.Ignore;
            actions.AttachmentAction = ConflictResolutionAction.Ignore;
            actions.ProductionAction = ConflictResolutionAction.Ignore;
        }

        #endregion
    }
}
