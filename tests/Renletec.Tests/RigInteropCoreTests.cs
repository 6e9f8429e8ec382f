/*
 * Tests the property manager wrapper against a managed object exposed through COM. It covers
 * reading and writing a registered int property, a missing name, an unregistered property type,
 * and the reference count left behind when a wrapper's own initialisation throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rig.Interop.Core;
using Xunit;

namespace Renletec.Tests
{
    public class RigInteropCoreTests
    {
        /// <summary>Stand-in for the engine's property manager: named int properties.</summary>
        private sealed class EngineProperties : PropertyManager.IPropertyManager
        {
            public readonly Dictionary<string, EngineInt> Properties = new Dictionary<string, EngineInt>();

            /// <summary>
            /// Hands out an IUnknown pointer for a known name and a zero pointer otherwise; the
            /// read test expects the zero case to surface as KeyNotFoundException.
            /// </summary>
            public IntPtr FindProperty(string name)
                => Properties.TryGetValue(name, out var p) ? Marshal.GetIUnknownForObject(p) : IntPtr.Zero;

            public StringReadonlyCollection.IStringReadonlyCollection EnumeratePropertyNames() => null;
        }

        private sealed class EngineInt : IInt32Property
        {
            public int Value;
            public bool IsReadOnly() => false;
            public int GetValue() => Value;
            public void SetValue(int value) => Value = value;
        }

        [Fact]
        public void RegisteredPropertyTypeReadsAndWritesTheEngineProperty()
        {
            var engine = new EngineProperties();
            engine.Properties["foot/3dprint/skin/wall_count"] = new EngineInt { Value = 3 };
            // The using block disposes the wrapper once the property checks are done.
            using (var manager = ComObject.FromRCW<PropertyManager>(engine))
            {
                Assert.Equal(3, manager.ReadProperty<int>("foot/3dprint/skin/wall_count"));
                // The write goes through the wrapper to SetValue on the same EngineInt, which the
                // next line reads back directly.
                manager.WriteProperty("foot/3dprint/skin/wall_count", 5);
                Assert.Equal(5, engine.Properties["foot/3dprint/skin/wall_count"].Value);
                Assert.Throws<KeyNotFoundException>(() => manager.ReadProperty<int>("foot/3dprint/missing"));
            }
        }

        /// <summary>A wrapper whose own initialisation fails after the pointer is stored.</summary>
        private sealed class FailingWrapper : ComObject
        {
            public static FailingWrapper Last;

            protected override void Initialize()
            {
                Last = this;
                throw new InvalidOperationException();
            }
        }

        [Fact]
        public void AWrapperThatFailsToInitializeLeavesTheCallersReferenceAlone()
        {
            // GetIUnknownForObject leaves this test holding one reference, which it must release
            // itself.
            var ptr = Marshal.GetIUnknownForObject(new EngineProperties());
            Assert.Throws<InvalidOperationException>(() => ComObject.FromPointer<FailingWrapper>(ptr));
            // Last is the only way to reach the half-built wrapper, because FromPointer threw
            // before returning it.
            FailingWrapper.Last.Dispose();

            // AddRef returns the new count: 2 is the caller's own reference plus this one, so the
            // failed wrapper neither kept a reference nor released the caller's. The two Release
            // calls then drop both.
            Assert.Equal(2, Marshal.AddRef(ptr));
            Marshal.Release(ptr);
            Marshal.Release(ptr);
        }

        [Fact]
        public void FindRejectsAnUnregisteredPropertyType()
        {
            using (var manager = ComObject.FromRCW<PropertyManager>(new EngineProperties()))
                Assert.Throws<InvalidCastException>(() => manager.Find<Property<long>>("foot/3dprint/skin/wall_count"));
        }
    }
}
