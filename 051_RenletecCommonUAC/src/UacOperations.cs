namespace Renletec.Common.UAC
{
    /// <summary>
    /// What the elevated server is asked to do. The client and the server name the same operations
    /// differently, so each has its name here.
    /// </summary>
    public enum UacOperations
    {
        NotSet,
        Action,
        RegistryHKLMWrite,
        RegistryHKLMDeleteValue,
        RegistryHKLMDeleteKey,
        FileWrite,
        Exit,

        SetValue = RegistryHKLMWrite,
        DeleteValue = RegistryHKLMDeleteValue,
        DeleteKey = RegistryHKLMDeleteKey,
        Shutdown = Exit,
    }
}
