/*
 * Checks the hardware manager module after HiveAppService has started it. The manager resolved by
 * interface must be the same object as HardwareManagerService, and scope registration must report
 * whether a scope is new. A digitizer scope's pool must follow the device list as the native
 * settings file is moved away and back. The digitizer test registers its own view-model factory
 * before registering the scope. It then polls the pool with SpinWait, because nothing is awaited
 * after each file move.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Prism.Ioc;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.HardwareManager;
using Renletec.Services;
using Rig.Interop;
using Xunit;

namespace Renletec.Tests
{
    public class HardwareManagerTests
    {
        [Fact]
        public void StartupOpensTheCaptureScopesOnTheOneHardwareManager()
        {
            var container = HiveAppService.Start(typeof(HardwareManagerModule));
            var manager = container.Resolve<IHardwareManager>();

            Assert.Same(manager, container.Resolve<HardwareManagerService>());
            // Without the native device manager the pools stay empty.
            Assert.Empty(manager.Pool[HardwareScopes.kRTCamera2D]);
            Assert.Empty(manager.Pool[HardwareScopes.kRTScaner2D]);
            // A scope the manager already has is refused with false. A scope it lacks is accepted
            // with true and gets an empty pool.
            Assert.False(manager.RegisterScope(HardwareScopes.kRTCamera2D));
            Assert.True(manager.RegisterScope(HardwareScopes.kRTDigitizers));
            Assert.Empty(manager.Pool[HardwareScopes.kRTDigitizers]);
            // An empty scope name throws ArgumentNullException, not ArgumentException.
            Assert.Throws<ArgumentNullException>(() => manager.RegisterScope(""));

            // Shutting down through the application service ends the run that Start began.
            container.Resolve<IApplicationService>().Shutdown();
        }

        [Fact]
        public void TheSameDeviceListedTwiceIsOneKey()
        {
            var plugins = PluginManager.CreateInstance();
            var devices = DeviceManager.CreateInstance(plugins);
            try
            {
                // Single asserts that the list holds exactly one device. Finding a second read in
                // a set built from the first shows that Device equality and hash code agree across
                // reads.
                var first = devices.Devices.Single();
                Assert.Contains(devices.Devices.Single(), new HashSet<Device> { first });
            }
            finally
            {
                // Disposed in reverse order of creation: the device manager before the plugin
                // manager it was built from.
                devices.Dispose();
                plugins.Dispose();
            }
        }

        /// <summary>In place of 024's digitizer factory, whose view models need WPF's PresentationCore.</summary>
        private sealed class DigitizerScopeFactory : IDeviceViewModelFactory
        {
#pragma warning disable 612
            /// <summary>
            /// Gives a view model only for a DigiDevice in the digitizer scope and null otherwise.
            /// Warning 612 is C#'s warning for using a member marked Obsolete, here the
            /// DeviceViewModel constructor.
            /// </summary>
            public IDeviceViewModel CreateViewModel(Device device, string scope)
                => device is DigiDevice && scope == HardwareScopes.kRTDigitizers ? new DeviceViewModel(device) : null;
#pragma warning restore 612
        }

        [Fact]
        public void TheDigitizerScopeHoldsTheDigitizerOfTheDeviceListWhileItIsThere()
        {
            // The native device manager's stand-in finds the digitizer its settings file names while the file is there.
            var settings = Path.Combine(Path.GetDirectoryName(typeof(DeviceManager).Assembly.Location), "Rig.Native.Devices.xml");
            // The settings file is moved aside before the device manager is created, so the device
            // list starts without the digitizer.
            var unplugged = settings + ".unplugged";
            File.Move(settings, unplugged);
            var plugins = PluginManager.CreateInstance();
            var devices = DeviceManager.CreateInstance(plugins);
            try
            {
                var container = HiveAppService.Start(typeof(HardwareManagerModule));
                // Registered before RegisterScope, so the digitizer scope can build its entries
                // through this factory.
                container.RegisterSingleton<IDeviceViewModelFactory, DigitizerScopeFactory>();
                var manager = container.Resolve<IHardwareManager>();
                manager.RegisterScope(HardwareScopes.kRTDigitizers);
                var digitizers = manager.Pool[HardwareScopes.kRTDigitizers];

                File.Move(unplugged, settings);
                // Moving the file back makes the digitizer appear. SpinUntil polls for up to 10000
                // ms until the pool holds exactly one entry.
                Assert.True(SpinWait.SpinUntil(() => digitizers.Count == 1, 10000));
                var digitizer = Assert.IsType<DigiDevice>(digitizers[0].HardwareDevice);
                Assert.Equal("usb://digitizer/1", digitizer.DisplayName);

                File.Move(settings, unplugged);
                // Moving the file away again must empty the same pool within the same ten seconds.
                Assert.True(SpinWait.SpinUntil(() => digitizers.Count == 0, 10000));

                container.Resolve<IApplicationService>().Shutdown();
            }
            finally
            {
                devices.Dispose();
                plugins.Dispose();
                // Puts the settings file back if an assertion failed while it was moved aside, so
                // later runs find it in place.
                if (File.Exists(unplugged)) { File.Move(unplugged, settings); }
            }
        }
    }
}
