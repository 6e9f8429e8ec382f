/*
 * Reads the Baumewerd text export, one semicolon-separated client per line, on top of
 * CSVFormatParserBase. The base class reads the lines, then calls IsValidData and ReadMetadata to
 * describe the file and ReadClient once per line during import. Only the first line is checked: it
 * must start with the Baumewerd header text. Every line is then mapped by fixed field position,
 * and the country is always set to Deutschland.
 */
using System;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;

namespace Renletec.DxFormat.Cosinos
{
   public class BaumewerdFormatParser : CSVFormatParserBase
   {
      public override string Uri => "renletec://format/baumewerd";

      public override string FormatName => kSystemName;

      public override string FileExtensions => "*.txt";

      /// <summary>
      /// ReadClient reads fields 0 to 9, so ten is the shortest first line that IsValidData
      /// accepts.
      /// </summary>
      private const int kMinFields = 10;
      private const string kSystemName = "Baumewerd";
      private const string kHeader = "Baumewerd to RENLETEC"; 

      protected override ExchangeMetaData ReadMetadata(System.Collections.Generic.IList<string> data, System.IO.FileInfo fileInfo)
      {
         var metadata = new ExchangeMetaData
         {
            Version = new Version(2, 7),
            CreationDate = fileInfo != null ? fileInfo.LastWriteTime : DateTime.Now,
            Machine = kSystemName,
            SourceId = kSystemName,
            ImportExtension = this.Uri
         };
         return metadata;
      }

      protected override bool IsValidData(System.Collections.Generic.IList<string> data)
      {
         if (data.Count == 0) { return false; }

         var info = data[0].Split(';');
         if (info.Length < kMinFields) { return false; }

         // The header match ignores case, and the whole first field must equal it.
         if (string.Compare(info[0], kHeader, ignoreCase: true) != 0) { return false; };
         if (string.IsNullOrWhiteSpace(info[4]) || string.IsNullOrWhiteSpace(info[5])) { return false; }

         // The date is parsed with the base class's German culture, so "05.03.1970" means 5 March
         // 1970. Only the first line is tested here; ReadClient parses every line with
         // DateTime.Parse, which throws on a bad date.
         if (!DateTime.TryParse((info[6].Trim()), kFileCulture, System.Globalization.DateTimeStyles.None, out _))
         {
            return false;
         }

         return true;
      }

      protected override DAL.ClientEntity ReadClient(string stringData, System.IO.FileInfo fileInfo, ExchangeContext ctx)
      {
         var info = stringData.Split(';');
         var client = DAL.InstanceOf<DAL.ClientEntity>.Create();
         client.InitNew();
         client.Uid = Guid.NewGuid();
         client.SourceId = ctx.TargetDBID;
         client.Id = client.CreateId();

         var user = info[1].Trim();
         // An empty user field becomes NA, so the creation user is never empty.
         if (string.IsNullOrEmpty(user)) { user = "NA"; }

         // Without a file on disk there are no file timestamps, so only the creation is recorded,
         // with no explicit time.
         if (fileInfo != null)
         {
            client.CreationInfo.SetCreation(user, kSystemName, fileInfo.CreationTime);
            client.CreationInfo.SetModification(user, kSystemName, fileInfo.LastWriteTime);
         }
         else
         {
            client.CreationInfo.SetCreation(user, kSystemName);
         }

         client.Salutation = info[2].Trim();
         client.Title = info[3].Trim();
         client.FirstName = info[4].Trim();
         client.LastName = info[5].Trim();
         client.Birthdate = DateTime.Parse(info[6].Trim(), kFileCulture);

         client.Address.Street = info[7].Trim();
         client.Address.Zip = info[8].Trim();
         client.Address.City = info[9].Trim();
         client.Address.Country = "Deutschland";

         return client;
      }
   }
}
