namespace Renletec.Module.CompactView.Views {
    using System;
    using System.Windows;

    using Renletec.Infrastructure.Interactivity;
    using Renletec.Infrastructure.Interactivity.Extensions;

    using Prism.Regions;

    /// <summary>
    /// Represents detail view of client's order
    /// </summary>
    [TemplatePart(Name = "orderExpander", Type = typeof(System.Windows.Controls.Expander))]
    [PersistentPart(PartName = "orderExpander", KeyName = "OrderView", DefaultValue = typeof(PersistentPartAttribute.UseDynamic))]
    public class OrderCompactView : SidebarControl {
        #region constructors
        /// <summary>
        /// The parameterless constructor passes a null application service to the base class.
        /// </summary>
        public OrderCompactView()
            : this(null) {
        }

        public OrderCompactView(Renletec.Common.Prism.Services.IApplicationService applicationService)
            : base(applicationService,"")
        {
            // DefaultStyleKey points WPF at this type's default template, which must contain the
            // part named "orderExpander".
            this.DefaultStyleKey = typeof(OrderCompactView);
        }
        #endregion

        /// <summary>
        /// Gets the default value of the specific part in given zone.
        /// </summary>
        /// <param name="zone">Name of zone.</param>
        /// <param name="part">Name of part.</param>
        /// <returns>
        /// True, unless the zone is the modeller zone.
        /// </returns>
        protected override object GetDefaultValue(string zone, string part)
        {
            // The expander defaults to open in every zone except ModellerZone, matching the
            // default used by ClientCompactView.
            return zone != "ModellerZone";
        }
    }
}
