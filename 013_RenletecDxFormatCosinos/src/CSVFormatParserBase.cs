/*
 * Shared import path for semicolon-separated client files. Both ReadArchiveInfo and Read load the
 * stream into non-blank lines and look up the backing file, if there is one. ReadArchiveInfo
 * validates those lines through the subclass's IsValidData and builds its metadata. Read runs in
 * one transaction: for each line it builds a client through the subclass's ReadClient and searches
 * for a stored client with the same name, birth date, creation user and machine. On a match it
 * adopts that client's identity, then imports the client and counts the outcome. Cancelling
 * through the progress callback rolls everything back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;
using Prism.Ioc;

namespace Renletec.DxFormat.Cosinos
{
   public abstract class CSVFormatParserBase : IExchangeFormatReader, IExchangeFormat, IExchangeImportExtension
   {
      // Defaults
      protected static readonly System.Text.Encoding kDefaultEncoding = Encoding.GetEncoding(1252); // ANSI
      /// <summary>
      /// Dates in the files are read with German conventions, day first and dot-separated.
      /// </summary>
      protected static readonly System.Globalization.CultureInfo kFileCulture = CultureInfo.GetCultureInfo("de");

      /// <summary>
      /// Set by the module at registration; CreateContext resolves the data services from it.
      /// </summary>
      internal IContainerProvider Container { get; set; }

      #region IExchangeFormatChecker

      public ExchangeArchiveInfo ReadArchiveInfo(Stream archive)
      {
         if (archive == null) { throw new ArgumentNullException(nameof(archive)); }

         var fileInfo = GetFileInfo(archive);
         var lines = ReadLines(archive);
         // Arguments are evaluated left to right, so invalid data throws from ValidateData before
         // ReadMetadata runs.
         return new ExchangeArchiveInfo(ValidateData(lines, fileInfo), ReadMetadata(lines, fileInfo));
      }

      public ExchangeStatistics Read(Stream archive, ExchangeContext context)
      {
         if (archive == null) { throw new ArgumentNullException(nameof(archive)); }
         if (context == null) { throw new ArgumentNullException(nameof(context)); }
         
         var fileInfo = GetFileInfo(archive);
         var lines = ReadLines(archive);

         var stats = new ExchangeStatistics
         {
            TotalClients = (uint)lines.Count
         };

         // One client = +2 progress (search similar + import)
         int current = 1;
         int max = (int)stats.Total + 1;

         // A false answer from the first progress call stops the import before any transaction
         // starts, and Read returns null.
         if (!context.Progress(current, max)) { return null; }

         bool cancel = false;
         try
         {
            context.BeginTransaction();

            for (int i = 0; i < lines.Count && !cancel; i++) 
            {
               var client = ReadClient(lines[i], fileInfo, context);
               var similarClient = FindSimillarClient(client, context);
               // On a match the new client takes the stored client's Uid, Id and SourceId, so the
               // import targets the existing record instead of adding a second one.
               if (similarClient != null)
               {
                  // Chain by Client.Uid
                  client.Uid = similarClient.Uid;
                  client.Id = similarClient.Id;
                  client.SourceId = similarClient.SourceId;

                  // Restore Technical Notes
                  var storedClient = InstanceOf<ClientEntity>.Create();
                  storedClient.Load(similarClient.Uid, context.ClientDAService);

                  // Technical notes from the database replace whatever the parser read, so a
                  // re-import keeps the stored notes.
                  client.TechnicalNotes = storedClient.TechnicalNotes;
               }
               cancel = !context.Progress(current++, max);

               // Import returning false is counted as a conflict, not an error;
               // ConflictResolution.ClientAction decides how the clash is handled.
               if (context.ExchangeDAService.Import(client, null, context.ConflictResolution.ClientAction))
               {
                  stats.ProcessedClients++;
               }
               else
               {
                  stats.ConflictedClients++;
               }

               stats.LastClient = client.Uid;
               cancel = !context.Progress(current++, max);
            }

            // Finalize
            cancel = !context.Progress(100);
            if (cancel) { context.RollbackTransaction(); }
            else { context.CommitTransaction(); }
         }
         catch (Exception)
         {
            // Any exception, such as a line that ReadClient cannot parse, undoes all clients
            // imported so far before the exception is rethrown.
            context.RollbackTransaction();
            throw;
         }

         if (cancel) { return null; }
         return stats;
      }

      #endregion

      #region IExchangeFormat

      public abstract string Uri { get; }
      public abstract string FormatName { get; }
      public abstract string FileExtensions { get; }

      public virtual string DisplayName => FormatName;

      public virtual ResolutionFlags DisableActions => 
         ResolutionFlags.DisableMeasurementAction | ResolutionFlags.DisableAttachmentAction | 
         ResolutionFlags.DisableOrderAction | ResolutionFlags.DisableProductionAction;

      public virtual ExchangeOptions DisableOptions => ExchangeOptions.ExportDeleted | ExchangeOptions.ExportLegacyConfigurations;

      /// <summary>
      /// Each service is resolved only if registered; unregistered ones are left null in the
      /// context.
      /// </summary>
      public virtual ExchangeContext CreateContext()
      {
         var ctx = new ExchangeContext
         {
            ClientDAService = Container.IsRegistered<IClientDAService>() ? Container.Resolve<IClientDAService>() : null,
            OrderDAService = Container.IsRegistered<IOrderDAService>() ? Container.Resolve<IOrderDAService>() : null,
            ProductionDAService = Container.IsRegistered<IProductionDAService>() ? Container.Resolve<IProductionDAService>() : null,
            MeasurementDAService = Container.IsRegistered<IMeasurementDAService>() ? Container.Resolve<IMeasurementDAService>() : null,
            AttachmentDAService = Container.IsRegistered<IAttachmentDAService>() ? Container.Resolve<IAttachmentDAService>() : null,
            ExchangeDAService = Container.IsRegistered<IExchangeDAService3>() ? Container.Resolve<IExchangeDAService3>() : null,
            SearchService = Container.IsRegistered<ISearchService2>() ? Container.Resolve<ISearchService2>() : null
         };

         return ctx;
      }

      public virtual ExchangeOptions OverrideOptions(ExchangeOptions options)
      {
         // Returns None whatever options are passed in.
         return ExchangeOptions.None;
      }

      /// <summary>
      /// Attachments, orders and productions are forced to DiscardTarget; the client action is left
      /// as the caller set it.
      /// </summary>
      public virtual void OverrideActions(ExchangeConflictActions actions)
      {
         actions.AttachmentAction = ConflictResolutionAction.DiscardTarget;
         actions.OrderAction = ConflictResolutionAction.DiscardTarget;
         actions.ProductionAction = ConflictResolutionAction.DiscardTarget;
      }
      #endregion

      #region IExchangeImportExtension
      #endregion

      protected abstract ExchangeMetaData ReadMetadata(System.Collections.Generic.IList<string> data , FileInfo fileInfo);
      protected abstract bool IsValidData(System.Collections.Generic.IList<string> data);
      protected abstract ClientEntity ReadClient(string stringData, FileInfo fileInfo, ExchangeContext ctx);

      protected virtual ExchangeStatistics ValidateData(System.Collections.Generic.IList<string> data, FileInfo fileInfo)
      {
         // Invalid data ends ReadArchiveInfo with a FileFormatException; otherwise the total is
         // the count of non-blank lines.
         if (!IsValidData(data)) { throw new System.IO.FileFormatException(); } // Let it bubble up

         var result = new ExchangeStatistics
         {
            TotalClients = (uint)data.Count
         };

         return result;
      }

      #region private methods

      private static FileInfo GetFileInfo(System.IO.Stream stream)
      {
         // Only a FileStream whose file still exists gives a FileInfo; any other stream yields
         // null, and callers fall back to the current time.
         if (stream is FileStream)
         {
            var filename = ((FileStream)stream).Name;
            if (File.Exists(filename))
            {
               return new FileInfo(filename);
            }
         }
         return null;
      }

      private static System.Collections.Generic.IList<string> ReadLines(System.IO.Stream stream)
      {
         using (var scope = new ScopedStreamState(stream))
         {
            var temp = new MemoryStream();
            // The copy is read from the start of the memory stream.
            stream.CopyTo(temp);

            // Reset to beginning
            temp.Position = 0L;

            // Read lines
            using (var readStream = new StreamReader(temp, kDefaultEncoding))
            {
               var result = new System.Collections.Generic.List<string>();

               while (!readStream.EndOfStream)
               {
                  var line = readStream.ReadLine();
                  // Blank and whitespace-only lines are dropped, so line counts and client totals
                  // exclude them.
                  if (!string.IsNullOrWhiteSpace(line))
                  {
                     result.Add(line);
                  }
               }

               return result;
            }
         }
      }

      /// <summary>
      /// Returns the first search hit whose creation user and creation machine equal the new
      /// client's, ignoring case. Name and birth date alone are not enough, so the same person
      /// exported by a different user counts as new; null means no hit matched.
      /// </summary>
      private static ClientSearchItem FindSimillarClient(ClientEntity client, ExchangeContext context)
      {
         var items = context.SearchService.SearchClientIdentity(client.FirstName, client.LastName, client.Birthdate);
         var count = items.FetchCount();
         if (count == 0) { return null; }
         var clients = items.FetchRange(0, count);

         // Filter by creation user and machine
         foreach (var item in clients)
         {
            if (string.Equals(client.CreationInfo.CreationUser, item.CreationUser, StringComparison.OrdinalIgnoreCase) &&
              string.Equals(client.CreationInfo.CreationMachine, item.CreationMachine, StringComparison.OrdinalIgnoreCase))
            {
               return item;
            }
         }

         return null;
      }
      #endregion
   }
}
