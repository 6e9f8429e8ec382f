/*
 * Packs a subscriber client record and a MillCenter record into a zip archive as two XML entries,
 * and unpacks them again. WriteRegistration serialises each object through its own WriteXml into
 * one reused memory stream, and both properties must be set before it is called. ReadRegistration
 * creates any missing object, resets it with InitNew and then fills it with ReadXml.
 * IsValidRegistration checks only that both entry names are present. Create returns a new instance
 * read from a stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Renletec.DAL;
using Renletec.Common.Utility;

namespace Renletec.MC.Common
{
  public class MillCenterRegistration
  {
    const String kSubscriberFileName = "subscriber.xml";
    const String kMillCenterFileName = "millcenter.xml";
    public MillCenterRegistration()
    {
    }

    public ClientEntity Subscriber { get; set; }

    public MillCenterInfo MillCenter { get; set; }

    public void WriteRegistration(Stream output)
    {
      if (output == null)
      {
        throw new ArgumentNullException("output");
      }

      // leaveOpen is true, so the caller's stream stays open after the archive is disposed.
      using (var pack = new ZipArchive(output, ZipArchiveMode.Create, true))
      {
        using (var stream = new MemoryStream())
        {
          Subscriber.WriteXml().Save(stream);

          // Rewind the stream so AddFile reads the XML just saved from its first byte.
          stream.Position = 0;
          pack.AddFile(kSubscriberFileName, stream);

          // Truncating the stream keeps bytes from the subscriber XML out of the millcenter entry.
          stream.SetLength(0);

          MillCenter.WriteXml().Save(stream);

          stream.Position = 0;
          pack.AddFile(kMillCenterFileName, stream);
        }
      }
    }

    public void ReadRegistration(Stream input)
    {
      if (input == null)
      {
        throw new ArgumentNullException("input");
      }

      using (var zip = new ZipArchive(input, ZipArchiveMode.Read, true))
      {
        using (var ms = new MemoryStream())
        {
          zip.GetEntry(kMillCenterFileName).Extract(ms);
          ms.Position = 0;

          // Existing objects are reused; InitNew then clears their fields so values missing from
          // the XML do not keep old contents.
          if (MillCenter == null)
          {
            MillCenter = InstanceOf<MillCenterInfo>.Create();
          }
          MillCenter.InitNew();
          MillCenter.ReadXml(ms);

          //reset for subscriber
          ms.SetLength(0);

          zip.GetEntry(kSubscriberFileName).Extract(ms);
          ms.Position = 0;

          if (Subscriber == null)
          {
            Subscriber = InstanceOf<ClientEntity>.Create();
          }

          Subscriber.InitNew();
          Subscriber.ReadXml(ms);
        }
      }
    }

    public static bool IsValidRegistration(Stream input)
    {
      if (input == null)
      {
        return false;
      }

      try
      {
        using (new ScopedStreamState(input))
        {
          // The check always reads from the start of the stream, whatever position the caller left
          // it at.
          input.Position = 0;
          using (var zip = new ZipArchive(input, ZipArchiveMode.Read, true))
          {
            // Entry names are compared case-insensitively, so an entry named Subscriber.XML also
            // counts.
            return zip.Entries.Any((e) => { return e.FullName.Equals(kSubscriberFileName, StringComparison.OrdinalIgnoreCase); }) &&
              zip.Entries.Any((e) => { return e.FullName.Equals(kMillCenterFileName, StringComparison.OrdinalIgnoreCase); });
          }
        }
      }
      catch (Exception)
      {
        // Any failure, such as a stream that is not a zip archive or cannot seek, is reported as
        // not valid.
        return false;
      }
    }

    public static MillCenterRegistration Create(Stream input)
    {
      if (input == null)
      {
        throw new ArgumentNullException("input");
      }

      var reg = new MillCenterRegistration();
      reg.ReadRegistration(input);
      return reg;
    }
  }
}
