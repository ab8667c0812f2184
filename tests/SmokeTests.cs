using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void Boots()
    {
        Launch();
        Assert.NotNull(HomeHandler.Instance);
        Assert.True(Logged("Update Done!"));
    }
}
