/*
 * ColorProperty extends a Color property with byte R, G, B and A channels that can be bound
 * separately. Setting a channel rebuilds the full Color from the other three current channels and
 * stores it with InternalSetValue. Setting Value, binding and external changes raise notifications
 * for all four channels, so channel bindings stay in step with the whole color.
 */
using System.ComponentModel;
using System.Windows.Media;
using Renletec.Common.Utility;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class ColorProperty : Property<Color>
    {
        #region constants
        /// <summary>
        /// The channel event args are created once from member expressions and reused for every
        /// notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs kRPropertyArgs = PropertyExtensions.CreateEventArgs<ColorProperty>( m => m.R );
        private static readonly PropertyChangedEventArgs kGPropertyArgs = PropertyExtensions.CreateEventArgs<ColorProperty>( m => m.G );
        private static readonly PropertyChangedEventArgs kBPropertyArgs = PropertyExtensions.CreateEventArgs<ColorProperty>( m => m.B );
        private static readonly PropertyChangedEventArgs kAPropertyArgs = PropertyExtensions.CreateEventArgs<ColorProperty>( m => m.A );
        #endregion

        #region construction
        public ColorProperty( string propertyName ) : base( propertyName )
        {
        }
        #endregion

        #region Property<Color>
        public override Color Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Any channel may have changed, so all four are raised after the value is stored.
                base.Value = value;
                RaisePropertyChanged( kRPropertyArgs );
                RaisePropertyChanged( kGPropertyArgs );
                RaisePropertyChanged( kBPropertyArgs );
                RaisePropertyChanged( kAPropertyArgs );
            }
        }

        #endregion
        public byte R
        {
            get { return Value.R; }
            set
            {
                // The other channels are read from the current Value: for example, (A 255, R 10, G
                // 20, B 30) with R set to 200 becomes (255, 200, 20, 30); only the R notification
                // is raised here.
                InternalSetValue( Color.FromArgb( A, value, G, B ) );
                RaisePropertyChanged( kRPropertyArgs );
            }
        }
        public byte G
        {
            get { return Value.G; }
            set
            {
                // G is replaced and A, R and B are kept.
                InternalSetValue( Color.FromArgb( A, R, value, B ) );
                RaisePropertyChanged( kGPropertyArgs );
            }
        }
        public byte B
        {
            get { return Value.B; }
            set
            {
                // B is replaced and A, R and G are kept.
                InternalSetValue( Color.FromArgb( A, R, G, value ) );
                RaisePropertyChanged( kBPropertyArgs );
            }
        }
        public byte A
        {
            get { return Value.A; }
            set
            {
                // Alpha is replaced and the color channels are kept.
                InternalSetValue( Color.FromArgb( value, R, G, B ) );
                RaisePropertyChanged( kAPropertyArgs );
            }
        }

        #region internal
        internal override bool Bind( IProperty property, IComAccessorWrapper accessor, PropertyManager manager )
        {
            if( !base.Bind( property, accessor, manager ) )
            {
                return false;
            }
            // A fresh bind can change every channel, so all four are announced once the base bind
            // succeeds.
            RaisePropertyChanged( kRPropertyArgs );
            RaisePropertyChanged( kGPropertyArgs );
            RaisePropertyChanged( kBPropertyArgs );
            RaisePropertyChanged( kAPropertyArgs );
            return true;
        }

        protected override void ExternalPropertyChange()
        {
            // The base notification runs first, then each channel is re-announced.
            base.ExternalPropertyChange();
            RaisePropertyChanged( kRPropertyArgs );
            RaisePropertyChanged( kGPropertyArgs );
            RaisePropertyChanged( kBPropertyArgs );
            RaisePropertyChanged( kAPropertyArgs );
        }
        #endregion
    }
}
