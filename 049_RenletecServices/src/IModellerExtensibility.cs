namespace Renletec.Services
{
    /// <summary>
    /// Marks the modeller's view model for extensions; nothing in the program calls members
    /// through it.
    /// </summary>
    public interface IModellerExtensibility
    {
    }
}
