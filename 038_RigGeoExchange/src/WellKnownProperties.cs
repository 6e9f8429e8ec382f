/*
 * Property keys shared with the mesh model; GeoImportViewModel reads and writes the position and
 * rotation keys for its reset pose.
 */
namespace Rig.GeoExchange
{
    public static class WellKnownProperties
    {
        public const string MESH_PROPERTY_POSITION = "mesh/position";
        public const string MESH_PROPERTY_ROTATION = "mesh/rotation";
        public const string MESH_PROPERTY_SCALE = "mesh/scale";
        public const string MESH_PROPERTY_SCANBOX = "mesh/scan_box";
        public const string MESH_PROPERTY_ALIGN_DEPTH = "mesh/align_depth";
        public const string MESH_PROPERTY_CUTTER_PLANE_TOL = "mesh/cutter/tol";
        public const string MESH_PROPERTY_ENABLE_CUTTER = "mesh/cutter/enable";

        public const string MESH_PROPERTY_INITIAL_POSE = "mesh/init_pose";
        public const string MESH_PROPERTY_UP_RAYCAST  = "mesh/up_raycast";
    }
}
