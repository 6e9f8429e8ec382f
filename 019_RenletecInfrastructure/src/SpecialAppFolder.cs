namespace Renletec.Infrastructure
{
    /// <summary>
    /// Defines a list of special application folders.
    /// </summary>
    public enum SpecialAppFolder
    {
        /// <summary>
        /// Values are ordinal from 0; GetSpecialAppFolder must have a case for each or it throws.
        /// </summary>
        AppModules = 0, // RENLETEC CLIENT: path to auto-loaded modules
        ServiceModules, // RENLETEC SERVER: path to service modules
        XSDSchemas,     // Path to XSD schemas
        DeviceDrivers,  // Path to device drivers
        FormatParsers,  // Path to exchange format parsers
        HALDrivers,     // Path to HAL drivers
        AppBlockLibrary,// Path to application block library
        AppShapeLibrary,   // Path to scanner shape library
        DXFormatParsers,// Path to data exchange format providers
        EngineExtensions, // Path to engine extensions
    }
}
