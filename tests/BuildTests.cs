using Xunit;

namespace Game.Tests
{
    public class BuildTests
    {
        [Fact]
        public void PlayerAssemblyLoads()
        {
            Assert.NotNull(typeof(Player.Program).Assembly);
        }
    }
}
