/*
 * Exposes a bound 2D point property both as a whole Value and as separate X and Y members that
 * bindings can observe. Setting Value, binding, or a native-side change raises notifications for
 * both coordinates. Setting one coordinate writes a whole new point and notifies only that
 * coordinate.
 */
using System.Windows;
using System.ComponentModel;
using Rig.Interop.Com;
using Renletec.Common.Utility;

namespace Rig.Interop
{
    public class PointProperty: Property<Point>
    {
        public PointProperty(string propertyName):base(propertyName)
        {

        }

        public override Point Value
        {
            get
            {
                return base.Value;
            }

            set
            {
                base.Value = value;
                RaisePropertyChanged(kXPropertyArgs);
                RaisePropertyChanged(kYPropertyArgs);
            }
        }

        public double X
        {
            get { return this.Value.X; }
            set
            {
                // The unchanged coordinate is read from the current value. For example, setting X
                // to 7 on (1, 2) writes (7, 2).
                InternalSetValue(new Point(value, Y));
                RaisePropertyChanged(kXPropertyArgs);
            }
        }

        public double Y
        {
            get { return this.Value.Y; }
            set
            {
                InternalSetValue(new Point(X, value));
                RaisePropertyChanged(kYPropertyArgs);
            }
        }

        internal override bool Bind(IProperty property, IComAccessorWrapper accessor, PropertyManager manager)
        {
            if (!base.Bind(property, accessor, manager))
                return false;

            // Only a successful bind reaches this point, after which X and Y read the native value
            // instead of zero.
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);

            return true;
        }

        protected override void ExternalPropertyChange()
        {
            base.ExternalPropertyChange();
            RaisePropertyChanged(kXPropertyArgs);

            RaisePropertyChanged(kYPropertyArgs);
        }

        #region Property Changed Event Parameters

        /// <summary>
        /// The event arguments are built once per type and reused.
        /// </summary>
        private static readonly PropertyChangedEventArgs kXPropertyArgs = PropertyExtensions.CreateEventArgs<PointProperty>(m => m.X);
        private static readonly PropertyChangedEventArgs kYPropertyArgs = PropertyExtensions.CreateEventArgs<PointProperty>(m => m.Y);

        #endregion
    }
}
