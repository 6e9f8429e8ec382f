/*
 * Reads the Cosinos ORTHOCalc export, one semicolon-separated client per line, through the shared
 * CSVFormatParserBase import path. A file is accepted only if its first line has at least 22
 * fields, its first two fields are blank and its birth date parses. Each line is then mapped by
 * fixed position onto names, address, contact data, insurance and notes.
 */
using System;
using System.IO;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;

namespace Renletec.DxFormat.Cosinos
{
   public class CosinosFormatParser : CSVFormatParserBase
   {
      public override string Uri => "renletec://format/cosinos/orthocalc";

      public override string FormatName => kSystemName;

      public override string FileExtensions => "*.txt;*.csv";

      protected override bool IsValidData(System.Collections.Generic.IList<string> data)
      {
         if (data.Count == 0) { return false; }

         var info = data[0].Split(';');
         if (info.Length < kMinFields) { return false; }

         // A first line with text in either of its first two fields is rejected.
         if (!string.IsNullOrWhiteSpace(info[0]) || !string.IsNullOrWhiteSpace(info[1])) { return false; }

         // Check Birthdate
         // Only the birth date of the first line is validated; later lines are parsed strictly in
         // ReadClient.
         if( !DateTime.TryParse((info[7].Trim()), kFileCulture, System.Globalization.DateTimeStyles.None, out _) )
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

         // Field 2 holds the user; an empty value becomes NA.
         var user = info[2].Trim();
         if (string.IsNullOrEmpty(user)) { user = "NA"; }

         if (fileInfo != null)
         {
            client.CreationInfo.SetCreation(user, kSystemName, fileInfo.CreationTime);
            client.CreationInfo.SetModification(user, kSystemName, fileInfo.LastWriteTime);
         }
         else
         {
            client.CreationInfo.SetCreation(user, kSystemName);
         }

         client.Salutation = info[3].Trim();
         client.Title = info[4].Trim();
         client.FirstName = info[5].Trim();
         client.LastName = info[6].Trim();
         client.Birthdate = DateTime.Parse(info[7].Trim(), kFileCulture);

         client.Address.Street = info[8].Trim();
         client.Address.Zip = info[9].Trim();
         client.Address.City = info[10].Trim();
         // Unlike Baumewerd, the country comes from the file.
         client.Address.Country = info[11].Trim();

         client.PhoneWork = info[12].Trim();
         client.PhonePrivate = info[13].Trim();
         client.PhoneMobile = info[14].Trim();
         client.Fax = info[15].Trim();
         client.Email = info[16].Trim();
         client.Web = info[17].Trim();

         client.InsuranceType = info[18].Trim();
         client.InsuranceCompany = info[19].Trim();
         client.Notes = info[20].Trim();
         // When the base class finds a matching stored client, these notes are overwritten with
         // the stored ones.
         client.TechnicalNotes = info[21].Trim();

         return client;
      }

      protected override ExchangeMetaData ReadMetadata(System.Collections.Generic.IList<string> data, System.IO.FileInfo fileInfo)
      {
         var metadata = new ExchangeMetaData
         {
            Version = new Version(2, 6),
            CreationDate = fileInfo != null ? fileInfo.LastWriteTime : DateTime.Now,
            Machine = kSystemName,
            SourceId = "Cosinos",
            ImportExtension=this.Uri
         };

         return metadata;
      }

      #region fields

      /// <summary>
      /// The highest index ReadClient reads is 21, so 22 fields are needed.
      /// </summary>
      private const int kMinFields = 22;
      private const string kSystemName = "Cosinos ORTHOCalc";
      #endregion
   }
}
