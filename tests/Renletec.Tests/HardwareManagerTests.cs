using System;
using Prism.Ioc;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.HardwareManager;
using Renletec.Services;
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
            Assert.False(manager.RegisterScope(HardwareScopes.kRTCamera2D));
            Assert.True(manager.RegisterScope(HardwareScopes.kRTDigitizers));
            Assert.Empty(manager.Pool[HardwareScopes.kRTDigitizers]);
            Assert.Throws<ArgumentNullException>(() => manager.RegisterScope(""));

            container.Resolve<IApplicationService>().Shutdown();
        }
    }
}
