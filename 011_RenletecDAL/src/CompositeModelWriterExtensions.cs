/*
 * Writes a model's mill mesh into memory with the writer registered under one fixed format key,
 * then hands those bytes to the composite writer as the given part, tagged with that key.
 */
using System.IO;
using Renletec.DAL.IO;
using Rig.Interop;

namespace Renletec.DAL
{
    internal static class CompositeModelWriterExtensions
    {
        private const string kMillMeshFormat = "rig://format/native";

        public static bool ExportMillMesh(this CompositeModelWriter writer, DesignModel model, CompositeModelPart part)
        {
            // Models without data add no part and return false.
            if (!model.HasData)
                return false;
            using (var buffer = new MemoryStream())
            {
                using (var fw = GeoFormatManager.Current[kMillMeshFormat].CreateWriter(buffer))
                {
                    model.ExportMillMesh(fw);
                }
                // Take the mesh bytes once the format writer is closed; a new stream starts at position 0.
                using (var mesh = new MemoryStream(buffer.ToArray()))
                {
                    writer.Write(part, kMillMeshFormat, mesh);
                    // Reached only after Write returns; a failing Write throws instead.
                    return true;
                }
            }
        }
    }
}
