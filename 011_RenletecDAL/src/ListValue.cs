/*
 * Holds one typed list entry; IsNew is true exactly when Uid equals Guid.Empty, so any assigned
 * Uid clears it.
 */
using System;

namespace Renletec.DAL
{
    public class ListValue
    {
        public Guid Uid { get; set; }

        public ListType ListType { get; set; }

        public String Value { get; set; }
        
        public bool IsSystem { get; set; }

        public bool IsNew
        {
            get { return Guid.Empty == Uid; }
        }
    }
}
