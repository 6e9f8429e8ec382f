/*
 * Identifies a view shown in a navigation region by its type name, with equality and hashing that
 * both ignore case so matching entries agree in hashed collections.
 */
using System;

namespace Renletec.Common.Prism.Services
{
    public class NavigationRegionView : IEquatable<NavigationRegionView>
    {
        public NavigationRegionView(string viewTypeName)
        {
            ViewTypeName = viewTypeName;
            ViewInstanceNumber = 0;
        }

        /// <summary>
        /// Type.ToString() yields the namespace-qualified name, so views built from a Type match
        /// views built from that full name.
        /// </summary>
        public NavigationRegionView(Type viewType)
            : this(viewType.ToString())
        { }

        public string ViewTypeName { get; private set; }
        internal int ViewInstanceNumber { get; set; }

        internal string ViewInstanceName
        {
            get
            {
                // A number above zero adds a suffix, e.g. "Foo" with 2 gives "Foo_2"; zero or less
                // returns the plain name.
                if (ViewInstanceNumber > 0)
                {
                    return string.Format("{0}_{1:D}", ViewTypeName, ViewInstanceNumber);
                }
                return ViewTypeName;
            }
        }

        [Obsolete("All zone views are resolved at stratup", true)]
        public bool ResolveAtStartup { get; private set; }

        #region IEquatable Members

        /// <summary>
        /// Only the type name is compared, so views differing just by instance number are equal.
        /// </summary>
        public bool Equals(NavigationRegionView other)
        {
            return other != null && string.Compare(ViewTypeName, other.ViewTypeName, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NavigationRegionView);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive rule as Equals, keeping equal views' hashes
            // identical.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ViewTypeName);
        }

        #endregion IEquatable Members
    }
}
