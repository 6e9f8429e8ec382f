/*
 * Defines a dataset holder with dirty tracking, a file path and a station ID.
 */
namespace RalmeLor.Services
{ 
    public interface IDatasetManager
    {
        bool IsDirty { get; }
        string FilePath { get; set; }
        string StationID   { get; set; }
        void Clear ();
        void ClearDirtyState ();
    }
}
