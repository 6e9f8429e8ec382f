/*
 * Imports one client from an .asc file: the first line, read as Windows-1252, is treated as a
 * fixed-width record. ReadArchiveInfo reads that line and reports one client if it has the
 * expected length, otherwise none. Read parses the fields into a new client entity and searches
 * for an existing client with the same name, birthdate and creation user and machine. If one is
 * found, Read adopts its identity and copies contact fields the record lacks, then imports the
 * client inside a transaction. The transaction is rolled back if the progress callback cancels or
 * an exception occurs. The module must set Container before CreateContext runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Prism.Ioc;

using Renletec.DAL;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;
using Renletec.Common.Utility;

namespace Renletec.DxFormat.Orthosoft {

    /// <summary>
    /// Implementation of the IExchangeFormat interface for the mmOrthosoft format
    /// </summary>
    internal class OrthosoftParser : IExchangeFormatReader, IExchangeFormat, IExchangeImportExtension
    {
        /// <summary>
        /// Character offset and length of one field within the record, cut out by GetField.
        /// </summary>
        private struct FieldInfo
        {
            public readonly int Offset;
            public readonly int Length;
            public FieldInfo(int offest, int length){
                Offset = offest;
                Length = length;
            }
        }

        private static readonly System.Text.Encoding kDefaultEncoding = System.Text.Encoding.GetEncoding(1252);

        /// <summary>
        /// ValidateRecord rejects any first line whose length differs from this.
        /// </summary>
        private const int kRecordLength = 309; // Die Datensatzlänge als Konstant

        /// <summary>
        /// From offset 126 the fields are contiguous, each starting where the previous ends: street
        /// 126, country 156, zip 159, city 165, and so on up to phone at 279. Phone ends at 279 +
        /// 30 = 309, exactly the record length. Characters 6 to 125 are never read.
        /// </summary>
        private static readonly FieldInfo
            kNumberField = new(0, 6),
            kStreetField = new(126, 30),
            kCountryField = new(126 + 30, 3),
            kZipField = new(126 + 30 + 3, 6),
            kCityField = new(126 + 30 + 3 + 6, 25),
            kInsuranceNrField = new(126 + 30 + 3 + 6 + 25, 15),
            kInsuranceStatusField = new(126 + 30 + 3 + 6 + 25 + 15, 5),
            kBirthdayField = new(126 + 30 + 3 + 6 + 25 + 15 + 5, 8),
            kSexField = new(126 + 30 + 3 + 6 + 25 + 15 + 5 + 8, 1),
            kLastNameField = new(126 + 30 + 3 + 6 + 25 + 15 + 5 + 8 + 1, 30),
            kFirstNameField = new(126 + 30 + 3 + 6 + 25 + 15 + 5 + 8 + 1 + 30, 30),
            kPhoneField = new(126 + 30 + 3 + 6 + 25 + 15 + 5 + 8 + 1 + 30 + 30, 30);

        /// <summary>
        /// CreateContext dereferences this, so it must be set before use.
        /// </summary>
        internal IContainerProvider Container { get; set; }

        #region Client Info

        public string Uri => "renletec://format/cosinos/orthosoft";

        public string DisplayName => FormatName;

        /// <summary>
        /// The record carries no attachments or orders, matching OverrideActions, which skips those
        /// conflicts.
        /// </summary>
        public ResolutionFlags DisableActions => ResolutionFlags.IgnoreAllCollisions;

        public ExchangeOptions DisableOptions => ExchangeOptions.IgnoreAttachments | ExchangeOptions.IgnoreOrders;

        #endregion

        /// <summary>
        /// Each service is resolved only if registered, otherwise it stays null. Read expects
        /// SearchService and ExchangeDAService to be present, and ClientDAService whenever a
        /// matching client is found.
        /// </summary>
        public ExchangeContext CreateContext() {
            return new ExchangeContext {
                ClientDAService = Container.IsRegistered<IClientDAService>() ? Container.Resolve<IClientDAService>() : null,
                ExchangeDAService = Container.IsRegistered<IExchangeDAService3>() ? Container.Resolve<IExchangeDAService3>() : null,
                SearchService = Container.IsRegistered<ISearchService2>() ? Container.Resolve<ISearchService2>() : null,
            };
        }

        /// <summary>
        /// Returns 0 whatever is passed in, clearing every option flag.
        /// </summary>
        public ExchangeOptions OverrideOptions(ExchangeOptions options) => 0;

        /// <summary>
        /// Only client conflicts are left to the caller's ConflictResolution.ClientAction, used in
        /// Read.
        /// </summary>
        public void OverrideActions(ExchangeConflictActions actions){
            actions.AttachmentAction = ConflictResolutionAction.SkipConflict;
            actions.OrderAction = ConflictResolutionAction.SkipConflict;
            actions.ProductionAction = ConflictResolutionAction.SkipConflict;
        }

        #region FileDialog Info

        public string FormatName => "mmOrthosoft";

        public string FileExtensions => "*.asc";

        #endregion

        /// <summary>
        /// CreationDate falls back to the current time when the stream is not a file on disk.
        /// </summary>
        public ExchangeArchiveInfo ReadArchiveInfo(Stream archive) {
            var record = ReadRecord(archive);
            var metaInfo = GetFileInfo(archive);

            var meta = new ExchangeMetaData {
                Version = new Version(25, 2),
                CreationDate = metaInfo?.CreationTime ?? DateTime.Now,
                ImportExtension = Uri,
                Machine = FormatName,
                SourceId = FormatName,
            };

            // TotalClients is 1 for a well-formed record and 0 otherwise.
            return new ExchangeArchiveInfo(ValidateRecord(record), meta);
        }

        public ExchangeStatistics Read(Stream archive, ExchangeContext context) {
            if(archive == null) { throw new ArgumentNullException(nameof(archive)); }
            if(context == null) { throw new ArgumentNullException(nameof(context)); }

            var fileInfo = GetFileInfo(archive);
            var record = ReadRecord(archive);

            var stat = new ExchangeStatistics {
                TotalClients = 1
            };

            // Progress returning false means cancellation; null is returned before any transaction
            // is opened.
            if(!context.Progress(0, 1))
                return null; // Cancel Event

            var cancelEvent = false;
            try {
                context.BeginTransaction();

                var client = ReadClient(record, fileInfo);
                var clientSearchitem = FindSimilarClient(client, context.SearchService);
                // When a match exists, the new entity takes its Uid, Id and SourceId so Import
                // targets the stored client. Fields the record does not contain are copied from
                // the stored client so the imported entity keeps those values.
                if(clientSearchitem != null) {
                    client.Uid = clientSearchitem.Uid;
                    client.Id = clientSearchitem.Id;
                    client.SourceId = clientSearchitem.SourceId;
                    var servedClient = InstanceOf<ClientEntity>.Create();
                    servedClient.Load(clientSearchitem.Uid, context.ClientDAService);
                    client.Title = servedClient.Title;
                    client.PhoneMobile = servedClient.PhoneMobile;
                    client.PhoneWork = servedClient.PhoneWork;
                    client.Email = servedClient.Email;
                    client.Fax = servedClient.Fax;
                    client.Web = servedClient.Web;
                    client.Facebook = servedClient.Facebook;
                    client.Twitter = servedClient.Twitter;
                    client.Mailing = servedClient.Mailing;
                    client.Responsible = servedClient.Responsible;
                    client.Notes = servedClient.Notes;
                    client.TechnicalNotes = servedClient.TechnicalNotes;
                }

                // A true result counts as processed, false as conflicted.
                var status = context.ExchangeDAService.Import(client, null, context.ConflictResolution.ClientAction);
                if(status) {
                    ++stat.ProcessedClients;
                } else {
                    ++stat.ConflictedClients;
                }
                stat.LastClient = client.Uid;

                // Cancelling at the final progress step rolls back the whole import, and Read
                // returns null.
                cancelEvent = !context.Progress(100);
                if(cancelEvent) {
                    context.RollbackTransaction();
                } else {
                    context.CommitTransaction();
                }
            } catch(Exception) {
                context.RollbackTransaction();
                throw;
            }

            return cancelEvent ? null : stat;
        }

        #region Helper Methods

        private ClientEntity ReadClient(string dataLine, FileInfo fileInfo) {
            var client = InstanceOf<ClientEntity>.Create();
            client.InitNew();
            client.Uid = Guid.NewGuid();
            client.SourceId = "Orthosoft";

            // A blank number gives a generated Id and "NA" for the creation info. Otherwise the
            // trimmed number is prefixed, e.g. "004711" becomes "Orthosoft-004711".
            var clientNr = GetField(dataLine, kNumberField);
            if(string.IsNullOrEmpty(clientNr)) {
                clientNr = "NA";
                client.Id = client.CreateId();
            } else {
                client.Id = "Orthosoft-" + clientNr;
            }
            // The values passed here fill CreationInfo, whose user and machine FindSimilarClient
            // later compares. Timestamps come from the file when there is one.
            if(fileInfo != null) {
                client.CreationInfo.SetCreation(clientNr, FormatName, fileInfo.CreationTime);
                client.CreationInfo.SetModification(clientNr, FormatName, fileInfo.LastWriteTime);
            } else {
                client.CreationInfo.SetCreation(clientNr, FormatName);
            }

            client.Salutation = ParseSalutation(GetField(dataLine, kSexField));
            client.FirstName = GetField(dataLine, kFirstNameField);
            client.LastName = GetField(dataLine, kLastNameField);
            client.Birthdate = ParseBirthday(GetField(dataLine, kBirthdayField));
            client.Address.Street = GetField(dataLine, kStreetField);
            client.Address.Zip = GetField(dataLine, kZipField);
            client.Address.City = GetField(dataLine, kCityField);
            client.Address.Country = GetField(dataLine, kCountryField);
            client.PhonePrivate = GetField(dataLine, kPhoneField);
            client.InsuranceType = GetField(dataLine, kInsuranceStatusField);
            client.InsuranceCompany = GetField(dataLine, kInsuranceNrField);

            return client;
        }

        /// <summary>
        /// Returns file details only for a FileStream whose path exists; any other stream gives
        /// null.
        /// </summary>
        private static FileInfo GetFileInfo(Stream stream) {
            if(stream is FileStream fileStream) {
                var fileName = fileStream.Name;
                if(File.Exists(fileName)) {
                    return new FileInfo(fileName);
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first line is read. Byte-order-mark detection is off, so the fixed code page
        /// always applies. leaveOpen keeps the caller's stream usable for a later Read. ReadLine
        /// drops the line terminator, so the length check counts data characters only, and it
        /// returns null for an empty stream.
        /// </summary>
        private static string ReadRecord(Stream stream) {
            using(new Common.Utility.ScopedStreamState(stream, 0L)) {
                using(var reader = new StreamReader(stream, kDefaultEncoding, false, 4096, leaveOpen: true)) {
                    return reader.ReadLine();
                }
            }
        }

        private static ExchangeStatistics ValidateRecord(string record) {
            var importStats = new ExchangeStatistics();
            // Both an empty stream and a wrong-length line yield zero clients rather than an
            // error.
            if(string.IsNullOrEmpty(record)) {
                return importStats; // No File or No Data
            }
            if(record.Length != kRecordLength) {
                return importStats; // Corrupt data
            }
            importStats.TotalClients = 1;
            return importStats;
        }

        /// <summary>
        /// Needs a record at least Offset + Length characters long; the phone field needs 309. A
        /// shorter line makes Substring throw, which Read turns into a rollback and rethrow.
        /// </summary>
        private static string GetField(string record, FieldInfo fieldInfo) {
            return record.Substring(fieldInfo.Offset, fieldInfo.Length).Trim();
        }

        /// <summary>
        /// Case-insensitive: "M" gives "Herr", "f" gives "Frau", and a blank or any other value
        /// gives an empty string.
        /// </summary>
        private static string ParseSalutation(string sex) {
            sex = sex.ToLower();
            if(sex == "m")
                return "Herr";
            if(sex == "f")
                return "Frau";
            return string.Empty;
        }

        /// <summary>
        /// Expects day, month and four-digit year, e.g. "24031985" gives 24 March 1985. A trimmed
        /// value of any other length gives null. Non-digits make int.Parse throw, and an impossible
        /// date makes the DateTime constructor throw.
        /// </summary>
        private static DateTime? ParseBirthday(string value) {
            if(value.Length != 8)
                return null;
            return new DateTime(
                int.Parse(value.Substring(4, 4)),
                int.Parse(value.Substring(2, 2)),
                int.Parse(value.Substring(0, 2)),
                0, 0, 0, DateTimeKind.Local);
        }

        /// <summary>
        /// Candidates share first name, last name and birthdate. The first whose creation user and
        /// machine match ignoring case is returned, or null if none does.
        /// </summary>
        private static ClientSearchItem FindSimilarClient(ClientEntity client, ISearchService2 searchService) {
            var searchResult = searchService.SearchClientIdentity(client.FirstName, client.LastName, client.Birthdate);
            var resultCount = searchResult.FetchCount();
            if(resultCount == 0)
                return null;
            // Fetches every hit in one range so the filter below sees all candidates.
            var resultList = searchResult.FetchRange(0, resultCount);
            return resultList.FirstOrDefault(c => string.Equals(client.CreationInfo.CreationUser, c.CreationUser, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(client.CreationInfo.CreationMachine, c.CreationMachine, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
