namespace Renletec.Module.MC.Client
{
    /// <summary>
    /// Chooses how the client name appears in export file names.
    /// </summary>
    public enum ClientNameMode
    {
        NoName,
        Scrambled,
        Full,
        // The name the production-start listener (WorkflowListener) uses.
        None = NoName,
    }
}
