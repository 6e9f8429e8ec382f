using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Renletec.DxFormat.Renrotor {
  /// <summary>
  /// Implements the 2014 Renrotor format.
  /// </summary>
  public class RenrotorFormatParser : RenrotorFormatParserBase {
    /// <summary>
    /// The first line must match this text exactly, with case-sensitive ordinal comparison after
    /// trimming.
    /// </summary>
    private const string kSignature = "Renrotor to RENLETEC";
    private const string kSystemName = "Renrotor";
    private const int kMinLines = 21;
    /// <summary>
    /// kLAttachmentLine and kRAttachmentLine are declared here, but attachments are located by file
    /// name, not by these lines.
    /// </summary>
    private const int kLAttachmentLine = 21;
    private const int kRAttachmentLine = 22;

    /// <summary>
    /// Unique URI of this exchange format.
    /// </summary>
    public override string Uri => "renletec://format/renrotor";

    /// <summary>
    /// User friendly name of this exchange format.
    /// </summary>
    public override string FormatName => kSystemName;

    /// <summary>
    /// Reads the metadata of this format.
    /// </summary>
    /// <param name="data">Loaded file.</param>
    /// <param name="fileInfo">Optional FileInfo of the file being processed.</param>
    protected override ExchangeMetaData ReadMetadata(IList<string> data, FileInfo fileInfo) {
      ExchangeMetaData metadata = new ExchangeMetaData {
        Version = new Version(2014, 0),
        SourceId = "RB",
        User = data[1].Trim(),
        Machine = kSystemName,
        ImportExtension = this.Uri,
      };

      if (fileInfo != null) {
        metadata.CreationDate = fileInfo.LastWriteTime;
      }

      return metadata;
    }

    /// <summary>
    /// Check if loaded data is valid for this exchange format.
    /// </summary>
    /// <param name="data">Loaded file.</param>
    /// <returns><c>True</c> if file is valid; otherwise, <c>False</c>.</returns>
    protected override bool IsValidData(IList<string> data) {
      // 21 lines covers indices 0 to 20, the last of which is the second notes line read by
      // ReadClient.
      return data.Count >= kMinLines && data[0].Trim().Equals(kSignature, StringComparison.Ordinal);
    }

    /// <summary>
    /// Calculates path(s) of possible attachment(s) from data file.
    /// </summary>
    /// <param name="data">Loaded metadata file.</param>
    /// <param name="fileInfo">Optional FileInfo of the file being processed.</param>
    /// <returns><c>List&lt;AttachmentInfo&gt;</c> of possible paths.</returns>
    protected override List<AttachmentInfo> GetAttachmentPath(IList<string> data, FileInfo fileInfo) {
      if (fileInfo == null) {
        return null;
      }

      var paths = new List<AttachmentInfo>();
      var name = Path.GetFileNameWithoutExtension(fileInfo.Name);
      string path;

      path = fileInfo.DirectoryName.Combine(string.Format("{0}_Left.jpg", name));
      if (File.Exists(path)) {
        paths.Add(new AttachmentInfo {
          FilePath = path,
          Name = "Renrotor_L"
        });
      }

      path = Path.Combine(fileInfo.DirectoryName, string.Format("{0}_Right.jpg", name));
      if (File.Exists(path)) {
        paths.Add(new AttachmentInfo {
          FilePath = path,
          Name = "Renrotor_R"
        });
      }

      return paths.Count == 0
        ? null
        : paths;
    }

    /// <summary>
    /// Reads client information from data file.
    /// </summary>
    /// <param name="data">Loaded metadata file.</param>
    /// <param name="fileInfo">Optional FileInfo of the file being processed.</param>
    /// <param name="ctx">Context of exchange process.</param>
    /// <returns><c>ClientEntity</c> filled with exchange data.</returns>
    protected override ClientEntity ReadClient(IList<string> data, FileInfo fileInfo, ExchangeContext ctx) {
      ClientEntity entity = InstanceOf<ClientEntity>.Create();
      entity.InitNew();

      // Line 1 is both the metadata user and the identity key, and trimming keeps the two values
      // consistent.
      InitializeIdentity(entity, data[1].Trim(), kSystemName, ctx.TargetDBID, fileInfo);

      entity.Salutation = data[2].Trim();
      entity.Title = data[3].Trim();
      entity.FirstName = data[4].Trim();
      entity.LastName = data[5].Trim();
      // German culture, day-first. A malformed date throws and the record is not imported.
      entity.Birthdate = DateTime.Parse(data[6].Trim(), CultureInfo.GetCultureInfo("de"));

      // Unlike the Renletec text format, every field here is required by position. kMinLines
      // guarantees that each index up to 20 exists.
      entity.Address.Street = data[7].Trim();
      entity.Address.Zip = data[8].Trim();
      entity.Address.City = data[9].Trim();
      entity.Address.Country = data[10].Trim();
      entity.PhoneWork = data[11].Trim();
      entity.PhonePrivate = data[12].Trim();
      entity.PhoneMobile = data[13].Trim();
      entity.Fax = data[14].Trim();
      entity.Email = data[15].Trim();
      entity.Web = data[16].Trim();
      entity.InsuranceType = data[17].Trim();
      entity.InsuranceCompany = data[18].Trim();

      // The two note lines are joined by a newline. How an empty second line is handled is left to
      // AppendString.
      StringBuilder notes = new StringBuilder(data[19]);
      notes.AppendString(data[20], '\n');
      entity.Notes = notes.ToString();

      return entity;
    }
  }
}
