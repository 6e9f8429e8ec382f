/*
 * Declares one feature-code constant, RENLETEC_FM_MODELER_SE, with the value 1.
 */
namespace Renletec.Cml
{
    static class ProductFeatures
    {
        public const uint RENLETEC_FM_MODELER_SE = 1;
    }
}
