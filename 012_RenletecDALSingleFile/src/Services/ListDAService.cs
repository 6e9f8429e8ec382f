/*
 * Serves fixed pick lists read from embedded resources. A static table maps five list types to
 * their resource managers. LoadList turns the current UI culture's resource set into a sorted list
 * of system values. An unknown list type, or any failure while reading, gives the shared empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using BLToolkit.Data;
using BLToolkit.Reflection;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Dataset;
using Renletec.DAL.SingleFile.Resources;

namespace Renletec.DAL.SingleFile.Services
{
    using System.Collections;

    using Renletec.DAL.SingleFile.Dataset;
    using Renletec.DAL.SingleFile.Utility;

    using FileModel = Dataset.FileModel;

    public class ListDAService
        : DAServiceBase
        , IListDAService
    {
        private static readonly ListValueProvider kEmptyList = new ListValueProvider();
        private static readonly Dictionary<ListType, ResourceManager> kListStorage;

        static ListDAService()
        {
            kListStorage = new Dictionary<ListType, ResourceManager>();
            kListStorage.Add(ListType.BlockType, BlockTypes.ResourceManager);
            kListStorage.Add(ListType.Blockcover, BlockCover.ResourceManager);
            kListStorage.Add(ListType.ShoeSize, ShoeSizes.ResourceManager);
            kListStorage.Add(ListType.ShoeType, ShoeType.ResourceManager);
            kListStorage.Add(ListType.Salutation, Salutation.ResourceManager);
        }

        public ListDAService(DatasetManager manager, Prism.Events.IEventAggregator eventAggregator)
            : base(manager, eventAggregator)
        {
        }

        public IItemsProvider<ListValue> EmptyList => kEmptyList;

        public IItemsProvider<ListValue> LoadList(ListType listType)
        {
            ResourceManager manager;
            if (!kListStorage.TryGetValue(listType, out manager))
            {
                return kEmptyList;
            }
            // A null from the helper, which means reading failed, also becomes the empty list.
            return LoadList(manager, listType) ?? kEmptyList;
        }

        public void UpdateList(IEnumerable<ListValue> insertValues, IEnumerable<Guid> deleteValue)
        {
        }

        /// <summary>
        /// Each call creates new ListValue objects with fresh Guids, so the same entry gets a
        /// different uid on every load. Resource keys are dropped and only the values are kept.
        /// </summary>
        private static ListValueProvider LoadList(ResourceManager manager, ListType listType)
        {
            ListValueProvider provider;
            try
            {
                // With createIfNotExists and tryParents both true, a culture that has no resources
                // of its own falls back to its parent cultures.
                ResourceSet set = manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
                List<ListValue> dataList = new List<ListValue>();

                IDictionaryEnumerator enumerator = set.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    dataList.Add(new ListValue()
                    {
                        Uid = Guid.NewGuid(),
                        ListType = listType,
                        IsSystem = true,
                        Value = enumerator.Value.ToString()
                    });
                }
                // string.CompareTo orders the values by the current culture's comparison rules.
                dataList.Sort((x, y) => x.Value.CompareTo(y.Value));
                provider = new ListValueProvider(dataList);
            }
            catch (Exception)
            {
                // Any exception, for example a null resource value failing ToString, becomes null,
                // and the public LoadList replaces that with the empty list.
                provider = null;
            }
            return provider;
        }
    }
}
