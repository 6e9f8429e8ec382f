using System;
using System.IO;
using BLToolkit.EditableObjects;
using BLToolkit.TypeBuilder;
using Renletec.Common.Utility;
using Renletec.DAL.EditableObjects;
using Rig.Interop;

namespace Renletec.DAL
{
  /// <summary>
  /// Respresentsd a geometry in a <see cref="OrderEntity"/>
  /// </summary>
  public abstract class OrderGeometry : EditableObject, IGeometryData
  {
    #region properties

    /// <summary>
    /// Gets or sets the format string that describes the geometry in <see cref="Data"/>.
    /// </summary>
    public abstract String Format { get; set; }

    /// <summary>
    /// Gets the geometry data in this mesh instance.
    /// </summary>
    /// <remarks>
    /// Use a <see cref="ScopedStreamState"/> to make changes to the stream.
    /// </remarks>
    [InstanceType(typeof(EditableStream<MemoryStream>))]
    public abstract Stream Data { get; }

    /// <summary>
    /// Gets whether this mesh has data.
    /// </summary>
    [BLToolkit.Mapping.MapIgnore]
    public Boolean HasData
    {
      // Both a non-blank format and a non-empty stream are needed, so a geometry with data but no
      // format still counts as empty.
      get { return (!String.IsNullOrWhiteSpace(this.Format) && this.Data.Length != 0); }
    }

    #endregion

    #region methods

    /// <summary>
    /// Sets all values to default.
    /// </summary>
    public void InitNew()
    {
      // Change notification stays suspended while both members are reset, so listeners never see a
      // format cleared with data still present.
      using (new ScopedNotifyLock(this))
      {
        // reset properties
        this.Format = String.Empty;

        // reset data
        this.Data.SetLength(0);
      }
    }

    /// <summary>
    /// An empty or null field name checks the whole object and uses the same rule as HasData.
    /// </summary>
    public override Boolean IsValid(String fieldName)
    {
      if (String.IsNullOrWhiteSpace(fieldName))
      {
        return (!String.IsNullOrWhiteSpace(this.Format) && this.Data.Length != 0);
      }
      else if (String.Compare(fieldName, "Format", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return !String.IsNullOrWhiteSpace(this.Format);
      }
      else if (String.Compare(fieldName, "Data", StringComparison.OrdinalIgnoreCase) == 0)
      {
        return (this.Data.Length != 0);
      }
      else
      {
        // Only "Format" and "Data" are known fields, matched without regard to case; any other
        // name throws.
        throw new ArgumentException("fieldName");
      }
    }

    /// <summary>
    /// Create a reader for use with the data in the mesh.
    /// </summary>
    /// <returns></returns>
    public GeoFormatReader CreateGeoReader()
    {
      // The stream is rewound to the start for the reader and its old position is put back when
      // the scope ends.
      using (new ScopedStreamState(this.Data, 0))
      {
        // The format string picks the reader factory, so a blank or unregistered format fails here
        // rather than at read time.
        return GeoFormatManager.Current[this.Format].CreateReader(this.Data);
      }
    }

    /// <summary>
    /// Initializes the properties of the given geometry with the values in the current geometry.
    /// </summary>
    /// <param name="geometry">The destination of the copy</param>
    public void CopyTo(OrderGeometry geometry)
    {
      // The target is reset first, so with no source data it ends up empty and only carries the
      // format.
      if (geometry == null)
        throw new ArgumentNullException("geometry");

      // re-initizalize geometry
      geometry.InitNew();

      // copy properties
      geometry.Format = this.Format;

      // copy mesh data
      if (this.Data.Length != 0)
      {
        using (new ScopedStreamState(this.Data, 0))
        {
          // Copying starts at position 0 because of the scope above, whatever position the source
          // was left at.
          this.Data.CopyTo(geometry.Data);
          // The target is rewound so that callers can read the copied mesh from the start.
          geometry.Data.Position = 0;
        }
      }
    }

    #endregion
  }
}
