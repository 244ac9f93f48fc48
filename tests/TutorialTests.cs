/*
 * Tests the tutorial picture opened from the settings page. Each step advances only on its
 * expected action, in order, through to completion. An out-of-turn action is refused, and leaving
 * with the back button logs a skip. Starting again from settings begins at step 1 on an unfilled
 * picture. Step() reads progress from the last tutor_step event in the stub log.
 */
using System.Linq;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class TutorialTests : TestGame
    {
        // From the menu, the settings' tutorial button opens the tutorial picture.
        private static void StartTutorial(GameStart game)
        {
            game.Click("UIMainTabBar/_settingsButton");
            Assert.True(game.Click("_tutorialButton"));
            RunUntil(() => Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Engine.Run(1f);
        }

        // The last step the tutorial logged (0: none).
        private static int Step()
        {
            // Example: the latest line ending "steps=3}" splits to "3}", trims to "3" and parses
            // to 3; no such line gives 0.
            var step = Stubs.StubLog.Lines.LastOrDefault(l => l.StartsWith("[Branch] event tutor_step"));
            return step == null ? 0 : int.Parse(step.Split("steps=")[1].TrimEnd('}'));
        }

        [Fact]
        public void EachStepAdvancesOnItsActionToTheEnd()
        {
            StartServer();
            var game = Boot();
            StartTutorial(game);
            Assert.Equal("tutorial.png", RuntimeGameConfig.ImageItemKey);
            Assert.True(TutorialManager.Activate);
            // Opening the tutorial alone logs step 1.
            Assert.Equal(1, Step());

            game.Click("Symbol 1");
            TapRegion(game, Region("Region 1"), 1f);
            Assert.Equal(2, Step());
            game.Click("MagicWand");
            Assert.Equal(3, Step());
            TapRegion(game, Region("Region 3"), 1f);
            Assert.Equal(4, Step());
            // Region 8 must be complete at step 4 though this test never taps it.
            Assert.True(Region("Region 8").IsComplete);
            game.Click("AllIn");
            Assert.Equal(5, Step());
            TapRegion(game, Region("Region 5"), 1f);
            Assert.Equal(6, Step());

            Assert.Contains(Stubs.StubLog.Lines, l => l.StartsWith("[Branch] event tutor_completed"));
            Assert.All(Object.FindObjectsOfType<Briralix.Ixvatec.LayerImageItem>().Where(i => i.Symbol != null), r => Assert.True(r.IsComplete, r.name));
            Assert.Equal(2, Resolve<RuntimeGameConfig>().UserData.TutorialComplete);
            // After completion the tutorial menu's back button is gone.
            Assert.Null(GameStart.FindByPath("UITutorialMenu/_backButton"));
        }

        [Fact]
        public void AnActionOutOfTurnIsRefusedAndTheLeftTutorialStartsAgainFromSettings()
        {
            StartServer();
            var game = Boot();
            StartTutorial(game);

            // the wand before the first symbol tap, then the wand on a region of another symbol than the third
            game.Click("MagicWand");
            // The wand pressed before its turn leaves the step at 1 and opens no booster menu with
            // a reward button.
            Assert.Equal(1, Step());
            Assert.Null(GameStart.FindByPath("UIBusterAddMenu/RewardButton"));
            game.Click("Symbol 1");
            TapRegion(game, Region("Region 1"), 1f);
            game.Click("MagicWand");
            TapRegion(game, Region("Region 2"), 1f);
            // A wand tap on a region other than the expected one stays at step 3 and does not fill
            // that region.
            Assert.Equal(3, Step());
            Assert.False(Region("Region 2").IsComplete);

            game.Click("UITutorialMenu/_backButton");
            // Waits for the tutorial button too, since the scene name alone can be Menu before the
            // settings page shows it.
            RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && GameStart.FindByPath("_tutorialButton") != null);
            Assert.Contains(Stubs.StubLog.Lines, l => l.StartsWith("[Branch] event tutor_skipped") && l.Contains("steps=3"));

            StartTutorial(game);
            // The restarted tutorial begins at step 1 again and Region 1, filled before leaving,
            // is no longer complete.
            Assert.Equal(1, Step());
            Assert.False(Region("Region 1").IsComplete);
        }
    }
}
