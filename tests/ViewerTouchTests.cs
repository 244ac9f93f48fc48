using System.Linq;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ViewerTouchTests : TestGame
    {
        private GameStart OpenCat()
        {
            StartServer();
            var game = Boot();
            OpenPicture(game, "img_cat");
            return game;
        }

        private static Briralix.Ixvatec.LayerImageItem Region(string name) => Regions().Single(r => r.name == name);

        private static int Sounds() => Stubs.StubLog.Lines.Count(l => l.StartsWith("[Audio] play hitMissed") || l.StartsWith("[Audio] play brushHit"));

        [Fact]
        public void TheBlackoutOverTheScreenCentreShowsNothingBeforeOrAfterADrag()
        {
            var game = OpenCat();
            var blackout = Object.FindObjectOfType<UIBlackoutImage>();
            Assert.Empty(blackout.GetComponentsInChildren<Graphic>());

            game.Drag(new Vector2(540, 1300), new Vector2(300, 1000));
            Engine.Run(0.5f);
            Assert.Empty(blackout.GetComponentsInChildren<Graphic>());
        }

        [Fact]
        public void ASecondTapOnAFilledRegionDoesNothing()
        {
            var game = OpenCat();
            game.Click("Symbol 1");
            var region = Region("Region 1");
            TapRegion(game, region);
            RunUntil(() => region.IsComplete);
            var sounds = Sounds();

            TapRegion(game, region);
            Assert.Equal(sounds, Sounds());
        }

        [Fact]
        public void PinchZoomsInAboutTheFingersAndTapsStillLandOnTheirRegions()
        {
            var game = OpenCat();
            game.Click("Symbol 2");
            var region = Region("Region 2");
            var point = Camera.main.WorldToScreenPoint(region.transform.position);
            var size = Camera.main.orthographicSize;

            game.Pinch(new Vector2(point.x, point.y), 200, 600);
            Engine.Run(0.5f);
            Assert.True(Camera.main.orthographicSize < size / 2);
            TapRegion(game, region);
            RunUntil(() => region.IsComplete);
            Assert.True(region.IsComplete);
        }
    }
}
