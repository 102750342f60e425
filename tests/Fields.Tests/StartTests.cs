using Xunit;

namespace Fields.Tests
{
    /// <summary>
    /// Tests of the program's start: the title screen in trial mode, and Start Game going into
    /// play.
    /// </summary>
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

        [Fact]
        public void TrialPurchaseScreensNeedASignedInGamerAndLeavingAsksToBuy()
        {
            TestGame game = new TestGame();
            string screen = game.Play("wait 2\npress DPadDown\nwait 1\npress DPadDown\nwait 1\npress A\nwait 2\n" +
                "press X\nwait 2\npress B\nwait 2\npress B\nwait 2\npress DPadDown\nwait 1\npress A\nwait 2\n" +
                "press B\nwait 2\npress A\nwait 70\npress A\nwait 50\n");

            // Unlock shows the offer; X with nobody signed in shows the no-account screen; B closes
            // each in turn.
            Assert.Contains("image: textures/Purchase2\nframe 10\nimage: textures/NoAccount\nframe 13\nimage: textures/Purchase2\nframe 16\nimage: Textures/title/mountain", screen);
            // Leaving in trial asks to buy: B cannot close it, A quits only after a second, so the
            // early A is ignored and the last wait runs no frame.
            Assert.EndsWith("image: textures/Purchase\n", screen);
            Assert.Equal(98, game.Frames);
        }
    }
}
