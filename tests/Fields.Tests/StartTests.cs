// The program's start: the title screen, in trial mode, and Start Game going into play.
using Xunit;

namespace Fields.Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleScreenListsTheTrialMenuAndStartGameBeginsPlay()
        {
            TestGame game = new TestGame();
            string screen = game.Play("wait 2\npress A\nwait 3\n");

            Assert.Contains("text: Start Game\ntext: How To Play\ntext: Unlock Full Game\ntext: Back 2 Indie Games\n", screen);
            Assert.Contains("sounds: sounds/scratch_long", screen);
            Assert.False(game.MainMenu.InMenu);
            Assert.Equal("Tutorial", game.Level);
            Assert.Same(game.actorEngine.Actors[0], game.Controllers[0].Player);
        }
    }
}
