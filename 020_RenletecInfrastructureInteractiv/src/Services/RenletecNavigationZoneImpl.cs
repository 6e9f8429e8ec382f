/*
 * Adds a radio button to the navigation region for a zone and keeps its checked state in step with
 * the zone being shown, navigated to or hidden. All these buttons share one group name, so
 * checking one unchecks the others. Hiding a zone also publishes a NavigationZoneEvent. Subclasses
 * can publish whether a navigation group has any views.
 */
using Renletec.Common.Prism.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Windows.Controls;

namespace Renletec.Infrastructure.Interactivity.Services
{
    public abstract class RenletecNavigationZoneImpl : NavigationZone
    {
        readonly IEventAggregator m_eventAggregator;
        private RadioButton m_navigationControl;

        public RenletecNavigationZoneImpl(string zoneID, int originalOrder, IZoneNavigationService navigationService, IEventAggregator eventAggregator)
            : base(zoneID, originalOrder, navigationService)
        {
            m_eventAggregator = eventAggregator;
        }

        public IEventAggregator EventAggregator { get { return m_eventAggregator; } }

        public override void InitializeNavigation(IRegionManager regionManager, IRegion navigationRegion, DelegateCommand<string> navigationCommand)
        {
            if (navigationRegion != null)
            {
                // The button is created only when a navigation region is given; clicking it runs
                // the navigation command with this zone's ID as its parameter.
                m_navigationControl = new RadioButton();
                m_navigationControl.Content = DisplayName;
                m_navigationControl.GroupName = "navigatorRadioGroup";
                m_navigationControl.Command = navigationCommand;
                m_navigationControl.CommandParameter = ZoneID;
                navigationRegion.Add(m_navigationControl);
            }

            base.InitializeNavigation(regionManager, navigationRegion, navigationCommand);
        }


        public override bool RequestNavigate(string zoneID)
        {
            // The base result is treated as a cancel flag: the button is checked only when
            // navigation was not cancelled, and the flag is returned unchanged.
            bool cancelled = base.RequestNavigate(zoneID);
            if (!cancelled && m_navigationControl != null)
            {
                m_navigationControl.IsChecked = true;
            }
            return cancelled;
        }
        protected override void OnZoneShown()
        {
            if (m_navigationControl != null)
            {
                m_navigationControl.IsChecked = true;
            }
        }

        protected override void OnZoneHidding()
        {
            if (m_eventAggregator != null)
            {
                m_eventAggregator.GetEvent<NavigationZoneEvent>().Publish(new NavigationZoneEventArgs(this, true));
            }
            if (m_navigationControl != null)
            {
                m_navigationControl.IsChecked = false;
            }
        }

        protected void PublishGroupEvent(int group, NavigationRegionGroupEvent groupEvent)
        {
            // A group with at least one view publishes GroupNotEmpty; a group with none publishes
            // GroupEmpty.
            NavigationRegionGroupAction action = NavigationGroupHasViews(group) ? NavigationRegionGroupAction.GroupNotEmpty : NavigationRegionGroupAction.GroupEmpty;
            groupEvent.Publish(new NavigationRegionGroupEventArgs(group, action));
        }
    }
}
