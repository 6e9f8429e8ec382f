using Xunit;
namespace Renletec.Tests
{
    public class SmokeTests { [Fact] public void Runs() => Assert.True(true); }
}
