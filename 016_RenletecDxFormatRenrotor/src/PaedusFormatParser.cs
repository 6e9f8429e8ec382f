using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Renletec.DxFormat.Renrotor {
  /// <summary>
  /// Paedus 2000 export. Files have at least 27 positional lines. A file with 33 or more lines is
  /// the newer layout, which adds charge fields, email and two extra phone numbers at lines 27 to
  /// 32.
  /// </summary>
  public class PaedusFormatParser : RenrotorFormatParserBase {
    private const int kMinLines = 27;
    private const int kMinLinesV106 = 33;
    private const string kSystemName = "Paedus 2000";
    private static readonly char[] kSplitChars = new[] { ' ' };
    /// <summary>
    /// The first run of non-blanks is the ZIP code and the rest is the city. For "80331 Munich
    /// Centre", ZIP = "80331" and City = "Munich Centre". A single word with no space does not
    /// match.
    /// </summary>
    private static readonly Regex kRxZipCity = new Regex(@"^(?<ZIP>\S*)\s+(?<CITY>.*)", RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly ExchangeConflictActions kOverrideActions = new ExchangeConflictActions {
      ClientAction = ConflictResolutionAction.OverwriteIfNewer,
      OrderAction = ConflictResolutionAction.DoNotOverwrite,
      AttachmentAction = ConflictResolutionAction.DoNotOverwrite,
      ProductionAction = ConflictResolutionAction.DoNotOverwrite,
    };

    /// <summary>
    /// Unique URI of this exchange format.
    /// </summary>
    public override string Uri => "renletec://format/paedus";

    /// <summary>
    /// User friendly name of this exchange format.
    /// </summary>
    public override string FormatName => kSystemName;

    /// <summary>
    /// Semicolon separated list of valid file extensions.
    /// </summary>
    public override string FileExtensions => ".txt;.dat";

    /// <summary>
    /// Gets the options that are always disabled for this format.
    /// </summary>
    public override ExchangeOptions DisableOptions {
      // Attachment import is always switched off for this format, in addition to what the base
      // class disables.
      get {
        return base.DisableOptions | 
          ExchangeOptions.DoNotImportAttachments;
      }
    }

    /// <summary>
    /// Reads the metadata of this format.
    /// </summary>
    /// <param name="data">Loaded file.</param>
    /// <param name="fileInfo">Optional FileInfo of the file being processed.</param>
    protected override ExchangeMetaData ReadMetadata(IList<string> data, FileInfo fileInfo) {
      ExchangeMetaData metadata = new ExchangeMetaData {
        Version = new Version(2000, 0),
        SourceId = "PAED",
        User = data[19],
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
      // The first line must be one of the record kinds mo, ro or xo, matched ignoring case. Only
      // the line count is checked, so fields 1 to 26 may be empty.
      return data.Count >= kMinLines 
           && (data[0].Equals("mo", StringComparison.OrdinalIgnoreCase) 
           || data[0].Equals("ro", StringComparison.OrdinalIgnoreCase)
           || data[0].Equals("xo", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Calculates path(s) of possible attachment(s) from data file.
    /// </summary>
    /// <param name="data">Loaded metadata file.</param>
    /// <param name="fileInfo">Optional FileInfo of the file being processed.</param>
    /// <returns><c>List&lt;AttachmentInfo&gt;</c> of possible paths.</returns>
    protected override List<AttachmentInfo> GetAttachmentPath(IList<string> data, FileInfo fileInfo) {
      // no attachments for paedus
      return null;
    }

    /// <summary>
    /// Reads client information from data file.
    /// </summary>
    /// <param name="data">Loaded metadata file.</param>
    /// <param name="fileInfo">Optional FileInfo of the file being processed.</param>
    /// <param name="ctx">Context of exchange process.</param>
    /// <returns><c>ClientEntity</c> filled with exchange data.</returns>
    protected override ClientEntity ReadClient(IList<string> data, FileInfo fileInfo, ExchangeContext ctx) {
      var entity = InstanceOf<ClientEntity>.Create();
      entity.InitNew();

      // The user ID on line 19 is passed untrimmed, which matches the metadata User value.
      InitializeIdentity(entity, data[19], kSystemName, ctx.TargetDBID, fileInfo);

      entity.LastName = data[1].Trim();
      entity.FirstName = data[2].Trim();
      entity.Address.Street = data[3].Trim();

      var m = kRxZipCity.Match(data[4].Trim());
      if (m.Success) {
        if (m.Groups["ZIP"].Success)
          entity.Address.Zip = m.Groups["ZIP"].Value;
        if (m.Groups["CITY"].Success)
          entity.Address.City = m.Groups["CITY"].Value;
      }
      else {
        // Without a ZIP/city split, the whole line is kept as the city so no text is lost.
        entity.Address.City = data[4].Trim();
      }

      if (!string.IsNullOrWhiteSpace(data[5]))
        entity.Birthdate = DateTime.Parse(data[5].Trim(), CultureInfo.GetCultureInfo("de"));
      entity.PhonePrivate = data[6].Trim();
      entity.Salutation = data[8].Trim();
      entity.InsuranceCompany = data[11].Trim();
      // Always produces a space, even when both parts are empty.
      entity.InsuranceType = string.Format("{0} {1}", data[12].Trim(), data[13].Trim());

      var notes = new StringBuilder();

      notes.AppendString(data[20]);
      notes.AppendString(data[21], '\n');
      notes.AppendString(data[22], '\n');

      // A blank line separates each group of notes (lines 20–22, 23–24, 25–26), but only once
      // something has already been written.
      if (notes.Length != 0) { notes.AppendLine(); notes.AppendLine(); }

      notes.AppendString(data[23]);
      notes.AppendString(data[24], '\n');

      if (notes.Length != 0) { notes.AppendLine(); notes.AppendLine(); }

      notes.AppendString(data[25], '\n');
      notes.AppendString(data[26], '\n');

      // Lines 27 to 29 exist only in the 33-line layout. Each line is added to the notes through a
      // format resource, and only when it is not blank.
      if (data.Count >= kMinLinesV106) {
        if (notes.Length != 0) { notes.AppendLine(); notes.AppendLine(); }

        if (!string.IsNullOrWhiteSpace(data[27])) {
          notes.AppendLine(string.Format(Resources.Formats.ID_FMT_MPG, data[27].Trim()));
        }

        if (!string.IsNullOrWhiteSpace(data[28])) {
          notes.AppendLine(string.Format(Resources.Formats.ID_FMT_ADDITIONAL_CHARGE, data[28].Trim()));
        }

        if (!string.IsNullOrWhiteSpace(data[29])) {
          notes.AppendLine(string.Format(Resources.Formats.ID_FMT_CHARGE_FREE, data[29].Trim()));
        }
      }

      entity.Notes = notes.ToString();

      // Contact fields from the newer layout. In the shorter layout these fields keep their
      // defaults.
      if (data.Count >= kMinLinesV106) {
        entity.Email = data[30].Trim();
        entity.PhoneWork = data[31].Trim();
        entity.PhoneMobile = data[32].Trim();
      }

      return entity;
    }

    /// <summary>
    /// Sets the options that are enforced for this format.
    /// </summary>
    /// <param name="options">Set of exchange options.</param>
    /// <returns>Enforced options.</returns>
    public override ExchangeOptions OverrideOptions(ExchangeOptions options) {
      // remove the DoNotOverwriteExisting flag, we want to overwrite!
      return options & ~ExchangeOptions.DoNotOverwriteExisting;
    }
  }
}
