/*
 * Unknown comes first, so it is default(SourceTag) and gets no converter style.
 */
namespace Renletec.Module.Digitizer.ViewModels
{
    public enum SourceTag
    {
        Unknown,
        Spike,
        Kobra,
        Elinvision
    }
}
