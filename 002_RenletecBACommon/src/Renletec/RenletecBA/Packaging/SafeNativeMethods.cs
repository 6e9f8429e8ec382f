/*
 * P/Invoke declarations into msi.dll: one enumerates products that share an upgrade code, the
 * other reads a product property into a caller-supplied StringBuilder buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Renletec.RenletecBA.Packaging
{
    internal static class SafeNativeMethods
    {
        [DllImport("msi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint MsiEnumRelatedProducts(string strUpgradeCode, int reserved, int iIndex, StringBuilder sbProductCode);

        /// <summary>
        /// len is passed by reference: it goes in as the buffer size and comes back as the value's
        /// length.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiGetProductInfo")]
        public static extern int MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref int len);
    };
}
