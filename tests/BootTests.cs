using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void NewGameBootsThroughLoadingIntoTheMainScreen()
    {
        using (GameHarness game = new GameHarness())
        {
            Assert.Equal("Loading", Engine.ActiveScene);
            game.Wait(3);
            Assert.Equal("Game", Engine.ActiveScene);
            UIMain main = UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>();
            Assert.Equal("15", main.moneyText.text);
            Assert.Equal("1", main.levelText.text);
            Assert.Equal(CityManager.Instance().GetActiveCity().GetStageCount(), main.factorySria.VisibleItemsCount);
            Assert.True(main.factorySria.VisibleItemsCount > 0);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
