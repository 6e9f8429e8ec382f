using Renletec.Common;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Renletec.DxFormat.Renrotor {
  /// <summary>
  /// Parses the text export that starts with the RENLETEC.TXT signature line. Lines 0 to 7 are
  /// required; every line after that is optional and is read only when the file is long enough.
  /// </summary>
  public class RenletecTextFormatParser : RenrotorFormatParserBase {
    /// <summary>
    /// Eight lines means that indices 0 to 7 exist, which covers every line that ReadClient reads
    /// without a count check.
    /// </summary>
    private const int kMinLines = 8;
    private const int kAttachmentMinLines = 24;
    private const string kSignature = "RENLETEC.TXT";
    /// <summary>
    /// Both markers are matched against the trimmed line and ignoring case, so indented or
    /// lowercase markers are still recognised.
    /// </summary>
    private const string kMultilineBegin = "RENLETEC>>>";
    private const string kMultilineEnd = "<<<RENLETEC";

    public override string Uri => "renletec://format/renletec_text";

    public override string FormatName => "Taltefen text";

    protected override ExchangeMetaData ReadMetadata(IList<string> data, FileInfo fileInfo) {
      ExchangeMetaData metadata = new ExchangeMetaData {
        Version = new Version(2, 7),
        SourceId = "FIFTXT",
        User = data[2].Trim(),
        Machine = data[1].Trim(),
        ImportExtension = this.Uri,
      };

      if (fileInfo != null) {
        metadata.CreationDate = fileInfo.LastWriteTime;
      }

      return metadata;
    }

    protected override bool IsValidData(IList<string> data) {
      return  data.Count >= kMinLines 
           && string.Equals(data[0], kSignature, StringComparison.OrdinalIgnoreCase)
           && !string.IsNullOrEmpty(data[1])
           && !string.IsNullOrEmpty(data[2])
           && !string.IsNullOrEmpty(data[5])
           && !string.IsNullOrEmpty(data[6])
           && !string.IsNullOrEmpty(data[7]);
    }

    /// <summary>
    /// Returns null, not an empty list, both when no FileInfo is given and when no image is found
    /// next to the file.
    /// </summary>
    protected override List<AttachmentInfo> GetAttachmentPath(IList<string> data, FileInfo fileInfo) {
      if (fileInfo == null) {
        return null;
      }

      var paths = new List<AttachmentInfo>();
      // The images are named after the data file without its extension, so "Kunde.txt" is looked
      // up as "Kunde_Left.jpg", "Kunde_L.png", "Kunde.bmp" and so on.
      var name = Path.GetFileNameWithoutExtension(fileInfo.Name);

      // Every pattern is tested on its own, in the order of the array: left scans, then right
      // scans, then plain scans. If both Kunde_L.jpg and Kunde_L.png exist, the result holds two
      // entries named "Scan L".
      foreach (var info in kAttachmentPathFormat) {
        var path = fileInfo.DirectoryName.Combine(string.Format(info.FilePath, name));

        if (File.Exists(path)) {
          paths.Add(new AttachmentInfo() {
            FilePath = path,
            Name = info.Name
          });
        }
      }

      return paths.Count == 0
        ? null
        : paths;
    }

    //Formats of attachement path.
    static readonly AttachmentInfo[] kAttachmentPathFormat = new[]{
      new AttachmentInfo { FilePath = "{0}_Left.jpg",   Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_Left.jpeg",  Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_Left.bmp",   Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_Left.png",   Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_L.jpg",      Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_L.jpeg",     Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_L.bmp",      Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_L.png",      Name = "Scan L" },
      new AttachmentInfo { FilePath = "{0}_Right.jpg",  Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}_Right.jpeg", Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}_Right.bmp",  Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}_Right.png",  Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}_R.jpg",      Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}_R.jpeg",     Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}_R.bmp",      Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}_R.png",      Name = "Scan R" },
      new AttachmentInfo { FilePath = "{0}.jpg",        Name = "Scan" },
      new AttachmentInfo { FilePath = "{0}.jpeg",       Name = "Scan" },
      new AttachmentInfo { FilePath = "{0}.bmp",        Name = "Scan" },
      new AttachmentInfo { FilePath = "{0}.png",        Name = "Scan" }
    };

    protected override ClientEntity ReadClient(IList<string> data, FileInfo fileInfo, ExchangeContext ctx) {
      ClientEntity entity = InstanceOf<ClientEntity>.Create();
      entity.InitNew();

      InitializeIdentity(entity, data[2].Trim(), data[1].Trim(), ctx.TargetDBID, fileInfo);

      entity.Salutation = data[3].Trim();
      entity.Title = data[4].Trim();
      entity.FirstName = data[5].Trim();
      entity.LastName = data[6].Trim();
      entity.Birthdate = DateTime.Parse(data[7].Trim(), CultureInfo.GetCultureInfo("de"));

      // thsi file format contains additional attabute. These lines of code check it's at hand
      // and call setter only when it exists.
      if (data.Count >= 9)
        entity.Address.Street = data[8].Trim();
      if (data.Count >= 10)
        entity.Address.Zip = data[9].Trim();
      if (data.Count >= 11)
        entity.Address.City = data[10].Trim();
      if (data.Count >= 12)
        entity.Address.Country = data[11].Trim();

      if (data.Count >= 13)
        entity.PhoneWork = data[12].Trim();
      if (data.Count >= 14)
        entity.PhonePrivate = data[13].Trim();
      if (data.Count >= 15)
        entity.PhoneMobile = data[14].Trim();
      if (data.Count >= 16)
        entity.Fax = data[15].Trim();
      if (data.Count >= 17)
        entity.Email = data[16].Trim();
      if (data.Count >= 18)
        entity.Web = data[17].Trim();
      if (data.Count >= 19)
        entity.InsuranceType = data[18].Trim();
      if (data.Count >= 20)
        entity.InsuranceCompany = data[19].Trim();
      if (data.Count >= 21) {
        int at = 20;

        entity.Notes = ReadComment(data, ref at);

        if (at < data.Count) {
          entity.TechnicalNotes = ReadComment(data, ref at);
        }
      }

      return entity;
    }

    /// <summary>
    /// When the trimmed line is not the begin marker, the line is returned untrimmed and the index
    /// moves on by one. Otherwise the lines after the marker are collected, each followed by a
    /// newline, until the end marker or the end of the data. The caller must pass an index below
    /// data.Count.
    /// </summary>
    private string ReadComment(IList<string> data, ref int line) {
      if (!string.Equals(data[line].Trim(), kMultilineBegin, StringComparison.OrdinalIgnoreCase)) {
        return data[line++];
      }

      var text = new System.Text.StringBuilder();

      // The index is advanced before it is checked, which skips the begin marker. If no end marker
      // follows, the loop stops with line equal to data.Count, so the caller's at < data.Count
      // check skips TechnicalNotes.
      while (line < data.Count) {
        line += 1;

        if (line >= data.Count) {
          break;
        }

        if (string.Equals(data[line].Trim(), kMultilineEnd, StringComparison.OrdinalIgnoreCase)) {
          // Steps past the end marker so that the next field starts on the line after it.
          line += 1;
          break;
        }

        text.AppendLine(data[line]);
      }

      return text.ToString();
    }
  }
}
