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
            // A model without data writes no part and returns false.
            if (!model.HasData)
                return false;
            using (var buffer = new MemoryStream())
            {
                using (var fw = GeoFormatManager.Current[kMillMeshFormat].CreateWriter(buffer))
                {
                    model.ExportMillMesh(fw);
                    // Rewind so the part gets the mesh bytes from their start, not from the end.
                    buffer.Position = 0;
                    writer.Write(part, kMillMeshFormat, buffer);
                    return true;
                }
            }
        }
    }
}
