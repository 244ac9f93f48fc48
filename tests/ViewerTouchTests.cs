/*
 * Tests touch input in the picture viewer on img_cat. A tap in the middle of the screen fills its
 * region, and a second tap on a filled region plays neither hit nor miss sound. After a pinch
 * zoom, taps still land on their regions. Each test boots with a server and opens the cat picture
 * first.
 */
using System.Linq;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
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

        /// <summary>
        /// Counts miss and brush-hit sounds together, so a second tap producing either would change
        /// the total.
        /// </summary>
        private static int Sounds() => Stubs.StubLog.Lines.Count(l => l.StartsWith("[Audio] play hitMissed") || l.StartsWith("[Audio] play brushHit"));

        // A tap inside a region at the middle of the screen fills it: the blackout, the closed win menu and the symbols
        // panel take no tap there.
        [Fact]
        public void ATapInsideARegionAtTheScreenCentreFillsIt()
        {
            var game = OpenCat();
            game.Click("Symbol 3");
            var region = Region("Region 6");
            // The offset moves the point within the region, and the InRange bounds hold it to the
            // middle band of the screen this test is about.
            var point = Camera.main.WorldToScreenPoint(region.transform.position + new Vector3(35, 20, 0));
            Assert.InRange(point.x, 480, 540);
            Assert.InRange(point.y, 810, 990);

            game.Tap(new Vector2(point.x, point.y));
            RunUntil(() => region.IsComplete);
            // RunUntil does not fail on timeout, so this assertion is what reports a region left
            // unfilled.
            Assert.True(region.IsComplete);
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

            // The pinch is centred on the region's screen point, so the zoom is about that spot.
            game.Pinch(new Vector2(point.x, point.y), 200, 600);
            Engine.Run(0.5f);
            // An orthographic size below half the original means a zoom of more than two times.
            Assert.True(Camera.main.orthographicSize < size / 2);
            // TapRegion recomputes the screen point from the zoomed camera, so the tap follows the
            // region.
            TapRegion(game, region);
            RunUntil(() => region.IsComplete);
            Assert.True(region.IsComplete);
        }
    }
}
