/*
 * Enumerates acquisition presets; Photo, as the first member, is the default (zero) value.
 */
namespace Renletec.Infrastructure.Interactivity
{
    public enum AcquisitionPreset
    {
        Photo,
        Document,
        Foot,
        Foam
    }
}
