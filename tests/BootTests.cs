/*
 * Boots the game through GameHarness and checks the start of play: the Loading scene gives way to
 * Game with the first money, level and stage list on UIMain, a button click plays its sound
 * through the sound pool, and an event dispatched from inside another event's handler has run
 * exactly once after a tenth of a second.
 */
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
            // Debug.LogException adds every exception it is given to Engine.Exceptions, so this
            // checks that nothing was reported that way during the boot.
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void AButtonClickPlaysItsSoundFromThePool()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Main();
            game.Run("click HistoryBtn");
            Assert.Equal("Click", AudioSource.Played[AudioSource.Played.Count - 1]);
            // The pool keeps its sources on a child named Sound, so that child's clip shows that
            // the click went through the pool.
            Transform sound = SoundManager.instance.soundPool.transform.Find("Sound");
            Assert.Equal("Click", sound.GetComponent<AudioSource>().clip.name);
        }
    }

    [Fact]
    public void AnEventDispatchedByACallbackRunsOnTheNextFrame()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Main();
            int runs = 0;
            EventManager.Instance().Register("first", args => EventManager.Instance().Dispatch("second"));
            EventManager.Instance().Register("second", args => runs++);
            EventManager.Instance().Dispatch("first");
            game.Wait(0.1f);
            Assert.Equal(1, runs);
        }
    }
}
