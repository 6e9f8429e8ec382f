/*
 * A search result row for a client, holding name parts, birthdate, location and responsible
 * person, with setters that only this assembly can call. Birthdate is not nullable here, unlike on
 * ClientEntity.
 */
using System;
using BLToolkit.EditableObjects;

namespace Renletec.DAL
{
    /// <summary>
    /// Client search item.
    /// </summary>
    public class ClientSearchItem : TrackableSearchItem
    {
        public string Salutation { get; internal set; }

        public string Title { get; internal set; }

        public string FirstName { get; internal set; }

        public string LastName { get; internal set; }

        public DateTime Birthdate { get; internal set; }

        public string Country { get; internal set; }

        public string City { get; internal set; }

        public string Zip { get; internal set; }

        public string Responsible { get; internal set; }
    }
}
