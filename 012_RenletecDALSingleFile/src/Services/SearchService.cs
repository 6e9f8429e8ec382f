/*
 * Answers client, order and production searches from the dataset. The three keyword searches
 * return shared empty stubs whatever they are given. SearchClientIdentity scans the client table
 * under its lock and turns each row's XML into a ClientSearchItem through ReadItem. It keeps the
 * items whose first and last names match case-insensitively through IsSameName and whose birth
 * date falls on the same day. The result is sorted by the Sort extension and copied into a list
 * before the lock is released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Renletec.Common.Data;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Dataset;
using Renletec.DAL.SingleFile.Extensions;
using Renletec.DAL.SingleFile.Utility;
using RalmeLor.Services;
using Prism.Events;

namespace Renletec.DAL.SingleFile.Services
{
    /// <summary>
    /// Search over the clients of the dataset. The format importers match a file's client against
    /// the stored ones by identity; the keyword searches of the database editions find nothing
    /// here.
    /// </summary>
    public class SearchService : DAServiceBase, ISearchService2
    {
        /// <summary>
        /// The stubs are static and shared by every instance; the Empty*Result properties hand out
        /// the same objects the searches return.
        /// </summary>
        private static readonly ItemProviderStub<ClientSearchItem> kEmptyClients = new ItemProviderStub<ClientSearchItem>();
        private static readonly ItemProviderStub<OrderSearchItem> kEmptyOrders = new ItemProviderStub<OrderSearchItem>();
        private static readonly ItemProviderStub<ProductionSearchItem> kEmptyProductions = new ItemProviderStub<ProductionSearchItem>();

        public SearchService(DatasetManager manager, IEventAggregator eventAggregator)
            : base(manager, eventAggregator)
        {
        }

        public IItemsProvider<ClientSearchItem> EmptyClientResult => kEmptyClients;

        public IItemsProvider<OrderSearchItem> EmptyOrderResult => kEmptyOrders;

        public IItemsProvider<ProductionSearchItem> EmptyProductionResult => kEmptyProductions;

        public bool IsInterfaceSupported(SearchDAVersion version)
        {
            // Every version is reported as supported, even though the keyword searches below
            // always come back empty.
            return true;
        }

        public IItemsProvider<ClientSearchItem> SearchClient(SearchContext ctx, IEnumerable<SortDescription> sortDescription)
        {
            // The context and sort descriptions are not read, here or in the order and production
            // searches.
            return kEmptyClients;
        }

        public IItemsProvider<OrderSearchItem> SearchOrder(SearchContext ctx, IEnumerable<SortDescription> sortDescription)
        {
            return kEmptyOrders;
        }

        public IItemsProvider<ProductionSearchItem> SearchProduction(SearchContext ctx, IEnumerable<SortDescription> sortDescription)
        {
            return kEmptyProductions;
        }

        /// <summary>
        /// Clients of that first and last name (case ignored; this store has no sounds-like match)
        /// and birth date, a missing birth date matching the stored stub. A given uidClient is left
        /// out of the result, so a client finds the others of its identity.
        /// </summary>
        public IItemsProvider<ClientSearchItem> SearchClientIdentity(string firstName, string lastName,
            DateTime? birthdate, Guid? uidClient, bool soundsLike, IEnumerable<SortDescription> sortDescription)
        {
            // A null birthdate becomes the stub constant, and only the calendar day is compared.
            // For example, a stored 3 May 1980 14:00 matches a search for 3 May 1980. The
            // soundsLike flag is not read.
            DateTime date = (birthdate ?? SEDataConstants.kBirthdateStub).Date;
            FileModel model = GetDatasetModel();
            // The lock spans the scan and the ToList, so the returned list is complete before
            // another thread can change the table.
            lock (model.ClientTable)
            {
                // A null uidClient compares unequal to every row's Guid, so it leaves no client
                // out.
                return new ListItemsProvider<ClientSearchItem>(model.ClientTable
                    .Where(row => row.uidClient != uidClient)
                    .Select(row => ReadItem(row.xmlObject))
                    .Where(item => IsSameName(item.FirstName, firstName) && IsSameName(item.LastName, lastName) && item.Birthdate.Date == date)
                    .Sort(sortDescription)
                    .ToList());
            }
        }

        /// <summary>
        /// Null and empty count as the same name, so a client with no first name matches a search
        /// that passes null or an empty string.
        /// </summary>
        private static bool IsSameName(string stored, string searched)
        {
            return string.Equals(stored ?? string.Empty, searched ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A fresh ClientEntity parses each row's whole XML. Every row is parsed before the name
        /// filter runs, so the cost grows with the size of the table.
        /// </summary>
        private static ClientSearchItem ReadItem(byte[] xmlData)
        {
            ClientEntity client = InstanceOf<ClientEntity>.Create();
            using (Stream stream = new MemoryStream(xmlData))
            {
                client.ReadXml(stream);
            }
            // A missing CreationDate or Birthdate becomes DateTime.MinValue through
            // GetValueOrDefault, while ModificationDate is copied as it is.
            return new ClientSearchItem()
            {
                Uid = client.Uid,
                Id = client.Id,
                SourceId = client.SourceId,
                CreationDate = client.CreationInfo.CreationDate.GetValueOrDefault(),
                ModificationDate = client.CreationInfo.ModificationDate,
                CreationUser = client.CreationInfo.CreationUser,
                CreationMachine = client.CreationInfo.CreationMachine,
                ModificationUser = client.CreationInfo.ModificationUser,
                ModificationMachine = client.CreationInfo.ModificationMachine,
                Salutation = client.Salutation,
                Title = client.Title,
                FirstName = client.FirstName,
                LastName = client.LastName,
                Birthdate = client.Birthdate.GetValueOrDefault(),
                Country = client.Address.Country,
                City = client.Address.City,
                Zip = client.Address.Zip,
                Responsible = client.Responsible,
            };
        }
    }
}
