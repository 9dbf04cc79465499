using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void HomePageOpensAtStart()
    {
        Assert.True(Active("HomePage/MainPanel"));
    }
}
