using System.IO;

namespace Renletec.Services
{
    /// <summary>
    /// The measurement list, for code that brings in measurements of its own.
    /// </summary>
    public interface IMeasurementPoolExtensibility
    {
        /// <summary>True while measurements can't be added.</summary>
        bool IsReadOnly { get; }

        /// <summary>Adds a measurement read from the stream in the named format.</summary>
        void AddMeasurement(string format, Stream data);
    }
}
