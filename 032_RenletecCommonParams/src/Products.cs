/*
 * Keeps each product ID twice, as a Guid and as a braced string, and the two forms must stay
 * equal.
 */
namespace Renletec.Common.Params
{
    public static class Products
    {
        public static class Guids
        {
            public static readonly System.Guid Taltefen = new System.Guid("{89cd3f62-2a16-4d33-b76a-5b88ef6f94f0}");
            public static readonly System.Guid TaltefenSE = new System.Guid("{B080981E-360A-46D1-9CC2-87D724DA1257}");
        }

        /// <summary>
        /// Const strings can be used as attribute arguments, which Guids cannot.
        /// </summary>
        public const string Taltefen   = "{89cd3f62-2a16-4d33-b76a-5b88ef6f94f0}";
        public const string TaltefenSE = "{B080981E-360A-46D1-9CC2-87D724DA1257}";
    }
}
