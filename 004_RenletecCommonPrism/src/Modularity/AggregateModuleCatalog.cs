/*
 * Combines several module catalogs into one. Modules flattens the child catalogs' modules fresh on
 * each read. Loading loads each child catalog in turn and copies its items into this catalog's own
 * Items.
 */
using Prism.Modularity;
using System.Collections.Generic;
using System.Linq;

namespace Renletec.Common.Prism.Modularity
{
    public class AggregateModuleCatalog : ModuleCatalog
    {
        #region Properties

        public ICollection<ModuleCatalog> Catalogs { get; private set; }

        public override IEnumerable<IModuleInfo> Modules
        {
            get { return Catalogs.SelectMany(c => c.Modules); }
        }

        #endregion

        #region Ctor

        public AggregateModuleCatalog()
        {
            Catalogs = new List<ModuleCatalog>();
        }

        #endregion

        #region Overrides

        protected override void InnerLoad()
        {
            foreach (var c in Catalogs)
            {
                var moduleCatalogBase = (ModuleCatalogBase)c;

                // Each child is loaded before its Items are read, so the copy holds what the child
                // loaded.
                moduleCatalogBase.Load();

                foreach (var item in moduleCatalogBase.Items)
                {
                    Items.Add(item);
                }
            }
        }

        #endregion
    }
}
