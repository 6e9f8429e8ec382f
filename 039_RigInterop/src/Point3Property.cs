/*
 * Exposes a bound 3D point property both as a whole Value and as separate X, Y and Z members that
 * bindings can observe. Every path that can change the point also raises change notifications for
 * the coordinates, so component bindings stay in step. Those paths are setting Value, setting one
 * coordinate, binding, and a change coming from the native side.
 */
using System.Windows.Media.Media3D;
using System.ComponentModel;
using Rig.Interop.Com;
using Renletec.Common.Utility;

namespace Rig.Interop
{
    public class Point3Property: Property<Point3D>
    {
        public Point3Property(string propertyName):base(propertyName)
        {

        }

        public override Point3D Value
        {
            get
            {
                return base.Value;
            }

            set
            {
                // The base setter raises the Value notifications; the coordinate ones follow
                // because all three may have changed.
                base.Value = value;
                RaisePropertyChanged(kXPropertyArgs);
                RaisePropertyChanged(kYPropertyArgs);
                RaisePropertyChanged(kZPropertyArgs);
            }
        }


        public double X
        {
            get { return this.Value.X; }
            set
            {
                // A coordinate is changed by writing a whole new point built from the other two
                // current coordinates. For example, setting X to 5 on (1, 2, 3) writes (5, 2, 3).
                // Only X's notification is added, since Y and Z keep their values.
                InternalSetValue(new Point3D(value, Y, Z));
                RaisePropertyChanged(kXPropertyArgs);
            }
        }

        public double Y
        {
            get { return this.Value.Y; }
            set
            {
                InternalSetValue(new Point3D(X, value, Z));
                RaisePropertyChanged(kYPropertyArgs);
            }
        }

        public double Z
        {
            get { return this.Value.Z; }
            set
            {
                InternalSetValue(new Point3D(X, Y, value));
                RaisePropertyChanged(kZPropertyArgs);
            }
        }

        internal override bool Bind(IProperty property, IComAccessorWrapper accessor, PropertyManager manager)
        {
            if (!base.Bind(property, accessor, manager))
                return false;

            // Raised only after a successful bind, because the coordinates now read the native
            // value instead of the unbound default of zero.
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);

            return true;
        }

        protected override void ExternalPropertyChange()
        {
            base.ExternalPropertyChange();
            RaisePropertyChanged(kXPropertyArgs);
            RaisePropertyChanged(kYPropertyArgs);
            RaisePropertyChanged(kZPropertyArgs);
        }

        #region Property Changed Event Parameters

        /// <summary>
        /// The event arguments are built once per type and reused for every notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs kXPropertyArgs = PropertyExtensions.CreateEventArgs<Point3Property>(m => m.X);
        private static readonly PropertyChangedEventArgs kYPropertyArgs = PropertyExtensions.CreateEventArgs<Point3Property>(m => m.Y);
        private static readonly PropertyChangedEventArgs kZPropertyArgs = PropertyExtensions.CreateEventArgs<Point3Property>(m => m.Z);

        #endregion
    }
}
