using System;
using System.IO;
using System.Linq;
using System.Threading;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class WinMenuTests : TestGame
    {
        // Screenshots are encoded on worker threads: frames also take some real time.
        private static void Await(Func<bool> condition)
        {
            for (var i = 0; i < 3000 && !condition(); i++)
            {
                Engine.Step();
                Thread.Sleep(1);
            }
        }

        private GameStart CompleteCat()
        {
            StartServer();
            var game = Boot();
            game.Click("img_cat/_button");
            Await(() => Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Engine.Run(1f);
            var regions = Object.FindObjectsOfType<LayerImageItem>().Where(i => i.Symbol != null).OrderBy(i => i.name).ToArray();
            foreach (var symbol in regions.GroupBy(r => r.Symbol.Key).OrderBy(g => g.Key))
            {
                game.Click("Symbol " + symbol.Key);
                foreach (var region in symbol)
                {
                    var point = Camera.main.WorldToScreenPoint(region.transform.position);
                    game.Tap(new Vector2(point.x, point.y));
                    Engine.Run(0.5f);
                    Await(() => region.IsComplete);
                }
            }

            Await(() => File.Exists(Path.Combine(DataPath, "user_screenshots", "img_cat_s.png")));
            Engine.Run(5f);
            return game;
        }

        [Fact]
        public void WatermarkClickOpensThePaidBanner()
        {
            var game = CompleteCat();
            Assert.True(game.Click("UIWinMenu/_watermark/_button"));
            Engine.Run(1f);
            Assert.Contains(Object.FindObjectsOfType<UIPaidBanner>(), b => b.gameObject.activeInHierarchy);
        }
    }
}
