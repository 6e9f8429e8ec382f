/*
 * A recipient is fixed once made, with one address and an optional display name; the collection
 * adds an overload that builds one from both.
 */
using System.Collections.ObjectModel;

namespace Renletec.Common.Utility.Mapi
{
    /// <summary>
    /// A "To" recipient of a mail message.
    /// </summary>
    public class Recipient
    {
        /// <summary>
        /// No display name, so MailMessage sends the address as the name.
        /// </summary>
        public Recipient(string address) : this(address, null)
        {
        }

        public Recipient(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }

        public string Address { get; }

        public string DisplayName { get; }
    }

    public class RecipientCollection : Collection<Recipient>
    {
        public void Add(string address, string displayName) => Add(new Recipient(address, displayName));
    }
}
