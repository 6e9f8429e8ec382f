using System.Runtime.CompilerServices;
using System.Windows;
using Rig.Interop.Core;
using Rig.Interop.Core.Geometry;
using Rig.Interop.Core.Model;

// The tests hand in managed stand-ins for the engine's COM objects, whose interfaces are internal.
[assembly: InternalsVisibleTo("Renletec.Tests")]

// The property types PropertyManager.Find<T> can create: Property<T> -> class -> COM interface.
// Property<Color> and Property<Vector3D> are not registered: nothing looks them up, and their
// PresentationCore types would have to load wherever PropertyManager is used.
[assembly: RigProperty(typeof(Property<sbyte>), typeof(Int8Property), typeof(IInt8Property))]
[assembly: RigProperty(typeof(Property<short>), typeof(Int16Property), typeof(IInt16Property))]
[assembly: RigProperty(typeof(Property<int>), typeof(Int32Property), typeof(IInt32Property))]
[assembly: RigProperty(typeof(Property<byte>), typeof(UInt8Property), typeof(IUInt8Property))]
[assembly: RigProperty(typeof(Property<ushort>), typeof(UInt16Property), typeof(IUInt16Property))]
[assembly: RigProperty(typeof(Property<uint>), typeof(UInt32Property), typeof(IUInt32Property))]
[assembly: RigProperty(typeof(Property<char>), typeof(CharProperty), typeof(ICharProperty))]
[assembly: RigProperty(typeof(Property<float>), typeof(FloatProperty), typeof(IFloatProperty))]
[assembly: RigProperty(typeof(Property<bool>), typeof(BoolProperty), typeof(IBoolProperty))]
[assembly: RigProperty(typeof(Property<string>), typeof(StringProperty), typeof(IStringProperty))]
[assembly: RigProperty(typeof(Property<Vector>), typeof(Vector2Property), typeof(Vector2Property.IVector2Property))]
[assembly: RigProperty(typeof(Property<PrintFirstLayer>), typeof(PrintFirstLayerProperty), typeof(PrintFirstLayerProperty.IPrintFirstLayerProperty))]
[assembly: RigProperty(typeof(Property<PrintHardness>), typeof(PrintHardnessProperty), typeof(PrintHardnessProperty.IPrintHardnessProperty))]
[assembly: RigProperty(typeof(Property<ShapeUsage>), typeof(ShapeUsageProperty), typeof(ShapeUsageProperty.IShapeUsageProperty))]
