/*
 * Exposes a bound 4D point property both as a whole Value and as separate W, X, Y and Z members
 * that bindings can observe. Setting Value, binding, or a change coming from the native side
 * raises notifications for all four components. Setting a single component writes a whole new
 * point and adds only that component's notification.
 */
using System.Windows.Media.Media3D;
using System.ComponentModel;
using Rig.Interop.Com;
using Renletec.Common.Utility;

namespace Rig.Interop
{
    public class Point4Property: Property<Point4D>
    {
        public Point4Property(string propertyName):base(propertyName)
        {

        }

        public override Point4D Value
        {
            get
            {
                return base.Value;
            }

            set
            {
                // The base setter raises the Value notifications; all four component notifications
                // follow because any component may have changed.
                base.Value = value;
                RaisePropertyChanged(kXPropertyArgs);
                RaisePropertyChanged(kYPropertyArgs);
                RaisePropertyChanged(kZPropertyArgs);
                RaisePropertyChanged(kWPropertyArgs);
            }
        }


        public double W
        {
            get { return this.Value.W; }
            set
            {
                // The other three components are read from the current value. For example, setting
                // W to 1 on (2, 3, 4, 0) writes (2, 3, 4, 1).
                InternalSetValue(new Point4D(X, Y, Z, value));
                RaisePropertyChanged(kWPropertyArgs);
            }
        }

        
        public double X
        {
            get { return this.Value.X; }
            set
            {
                InternalSetValue(new Point4D(value, Y, Z, W));
                RaisePropertyChanged(kXPropertyArgs);
            }
        }

        public double Y
        {
            get { return this.Value.Y; }
            set
            {
                InternalSetValue(new Point4D(X, value, Z, W));
                RaisePropertyChanged(kYPropertyArgs);
            }
        }

        public double Z
        {
            get { return this.Value.Z; }
            set
            {
                InternalSetValue(new Point4D(X, Y, value, W));
                RaisePropertyChanged(kZPropertyArgs);
            }
        }

        internal override bool Bind(IProperty property, IComAccessorWrapper accessor, PropertyManager manager)
        {
            if (!base.Bind(property, accessor, manager))
                return false;

            // After a successful bind, each component now reflects the native value rather than
            // the unbound default of zeros.
            RaisePropertyChanged(kWPropertyArgs);
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);

            return true;
        }

        protected override void ExternalPropertyChange()
        {
            base.ExternalPropertyChange();
            RaisePropertyChanged(kWPropertyArgs);

            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);
        }

        #region Property Changed Event Parameters

        /// <summary>
        /// The event arguments are created once per type and shared by all instances.
        /// </summary>
        private static readonly PropertyChangedEventArgs kXPropertyArgs = PropertyExtensions.CreateEventArgs<Point4Property>(m => m.X);
        private static readonly PropertyChangedEventArgs kYPropertyArgs = PropertyExtensions.CreateEventArgs<Point4Property>(m => m.Y);
        private static readonly PropertyChangedEventArgs kZPropertyArgs = PropertyExtensions.CreateEventArgs<Point4Property>(m => m.Z);
        private static readonly PropertyChangedEventArgs kWPropertyArgs = PropertyExtensions.CreateEventArgs<Point4Property>(m => m.W);

        #endregion
    }
}
