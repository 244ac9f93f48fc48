/*
 * Checks the start-up sync of content models. The first boot fills RuntimeGameConfig from the
 * server and writes one .save file per model, and a restart without a server reads those saves. A
 * server list whose first entry refuses connections is answered by the next. ImagesModel fetches
 * only newer versions, and a second settings save keeps the previous one as .old.
 */
using System.IO;
using System.Linq;
using Briralix.Ixvatec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SyncTests : TestGame
    {
        /// <summary>
        /// Counted from the "images" array of the sample data's db/images.json, so the expected
        /// count follows the data rather than a fixed number.
        /// </summary>
        private static int ServerImageCount =>
            Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(ServerData, "db", "images.json")))["images"].Count();

        [Fact]
        public void StartSyncsEveryModelAndTheNextStartReadsTheSavesWithoutServer()
        {
            StartServer();
            var game = Boot();
            var config = RuntimeGameConfig.Instance;
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(ServerImageCount, config.Images.Images.Count);
            Assert.Equal(2, config.Categories.Categories.Count);
            Assert.NotNull(config.Localization.GetLocalization("ru"));
            Assert.Equal(3, config.TopBanners.Banners.Count);
            Assert.Single(config.News.Items);
            foreach (var save in new[] { "Versions", "Images", "Categories", "Localization", "PaidItems", "Musics", "OurGames", "Events", "LocalPushes", "News", "TopBanners", "Servers" })
            {
                // The save name is the failure message, naming the missing file.
                Assert.True(File.Exists(SavePath(save + ".save")), save);
            }

            // With the server stopped before the restart, the second boot can only use the saves;
            // Boot also skips its preview wait since _server is null.
            StopServer();
            Restart(game);
            Boot();
            Assert.Equal(ServerImageCount, RuntimeGameConfig.Instance.Images.Images.Count);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ServerListWhoseFirstServerIsDownIsAnsweredByTheNext()
        {
            // FreePort returns a port it has just released, so nothing listens there.
            var dead = "http://127.0.0.1:" + FreePort();
            // The server list names the dead address first and the live server second.
            StartServer(CopyServerData(dead, Server));

            Boot();

            Assert.Equal(new[] { dead, Server }, RuntimeGameConfig.Instance.Servers.Servers.ToArray());
            Assert.Equal(ServerImageCount, RuntimeGameConfig.Instance.Images.Images.Count);
            Assert.Equal(Server, RuntimeGameConfig.Server);
        }

        [Fact]
        public void ModelIsFetchedOnlyWhenTheServerVersionIsNewer()
        {
            var images = new ImagesModel();
            Assert.True(images.NeedUpdate(1));
            // Trace: with timestamp 3, NeedUpdate(3) and NeedUpdate(2) are false and NeedUpdate(4)
            // is true, so only a strictly newer version fetches.
            images.SetTimestamp(null, 3);
            Assert.False(images.NeedUpdate(3));
            Assert.False(images.NeedUpdate(2));
            Assert.True(images.NeedUpdate(4));
        }

        [Fact]
        public void SavingTwiceKeepsThePreviousSaveAsOldWithTheSignature()
        {
            StartServer();
            Boot();
            var config = RuntimeGameConfig.Instance;
            config.SaveSettings();
            config.Settings.GreenMode = true;
            config.SaveSettings();

            var old = File.ReadAllBytes(SavePath("Settings.save.old"));
            // The last bytes of the kept file must equal the signature constant.
            Assert.Equal(GameConstants.AntiduplicateSignature, old.Skip(old.Length - GameConstants.AntiduplicateSignature.Length).ToArray());
            // No .new file may be left once the second save has finished.
            Assert.False(File.Exists(SavePath("Settings.save.new")));
        }
    }
}
