/*
 * Loads the game scene from the menu's play button, then checks the scene listing names the scene
 * and key objects.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void PlayLoadsTheGameScene()
    {
        Play.Menu();
        var shown = Play.Run("click PlayButton", "wait 2", "show");

        Assert.Contains("scene 1 Game", shown);
        foreach (var name in new[] { "Player", "Bed1", "RockingChair", "QuotaBoxMain", "CurrentQuotaHUD" })
            Assert.Contains(name, shown);
    }
}
