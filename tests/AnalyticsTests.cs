/*
 * Checks what the game reports to analytics by counting the lines that the Firebase and Facebook
 * stubs write to StubLog. Each test starts the local server and boots the game. Some tests first
 * copy the server data and replace db/events.json to define server-configured events. Each test
 * clears the log just before the step it checks, so only the lines from that step are counted.
 */
using System;
using System.IO;
using System.Linq;
using Briralix.Ixvatec;
using Example;
using Stubs;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AnalyticsTests : TestGame
    {
        /// <summary>
        /// Matches by prefix, so an event line still counts whatever parameters follow the given
        /// part.
        /// </summary>
        private static int Count(string prefix) => StubLog.Lines.Count(l => l.StartsWith(prefix));

        [Fact]
        public void ColouringAPictureReportsItsEventsToFirebaseAndFacebook()
        {
            StartServer();
            var game = Boot();
            StubLog.Clear();
            OpenPicture(game, "img_cat");
            // The cat picture must have six regions, so colouring them all completes it.
            Assert.Equal(6, Regions().Length);
            ColourPicture(game);

            // Waits for the completion event, which may come a few frames after the last region is
            // coloured.
            RunUntil(() => Count("[Firebase] event coloring_complete") > 0);
            foreach (var sdk in new[] { "[Facebook]", "[Firebase]" })
            {
                Assert.Contains(sdk + " event coloring_start {image_id=img_cat, source=animals, category_id=animals}", StubLog.Lines);
                // The time parameter varies, so the line is matched by its start and end; exactly
                // one completion is reported to each service.
                Assert.Equal(1, StubLog.Lines.Count(l => l.StartsWith(sdk + " event coloring_complete {image_id=img_cat, time=")
                    && l.EndsWith(", complete_all=False, source=animals, category_id=animals}")));
            }
        }

        // Two starts of a new player: no save is reported lost; day-one time is 0 at once, 1 a minute later, not 0 again.
        [Fact]
        public void DayOneSessionTimeCountsMinutesAcrossStartsAndNoSaveIsReportedLost()
        {
            StartServer();
            var game = Boot();
            // A minute of play after the first boot gives the minute=0 event at once and the
            // minute=1 event at the end.
            Engine.Run(60f);
            Assert.Equal(1, Count("[Firebase] event day_one_session_time {minute=0}"));
            Assert.Equal(1, Count("[Firebase] event day_one_session_time {minute=1}"));
            Assert.Equal(0, Count("[Firebase] event lost_streaming_assets"));

            Restart(game);
            // Cleared after the restart, so only the second start's lines count; minute=0 must not
            // appear again for the same player.
            StubLog.Clear();
            Boot();
            Assert.Equal(0, Count("[Firebase] event day_one_session_time {minute=0}"));
            Assert.Equal(0, Count("[Firebase] event lost_streaming_assets"));
        }

        // A server-configured event is reported once, when its count is reached within its days from the first start.
        [Theory]
        [InlineData(0, 30, true)]
        [InlineData(2, 1, true)]
        [InlineData(2, 5, false)]
        public void ServerEventIsReportedOnceWhenItsCountIsReachedInTime(int days, int daysSinceFirstStart, bool reported)
        {
            var data = CopyServerData(Server);
            // One event, watched_3_rewarded, fires on the third AdRewardSuccess within the given
            // days. The first case shows that 0 days sets no limit, since it is still reported 30
            // days in.
            File.WriteAllText(Path.Combine(data, "db", "events.json"),
                "{\"events\":{\"three_rewarded\":{\"event_id\":\"watched_3_rewarded\",\"type\":\"AdRewardSuccess\",\"count\":3,\"days\":" + days + "}}}");
            StartServer(data);
            Boot();
            // Set after Boot, so the event is checked against a first start daysSinceFirstStart
            // days and one hour ago. With 2 days, 1 day in is still in time and 5 days is too
            // late.
            RuntimeGameConfig.Instance.UserData.FirstStart = DateTime.UtcNow.AddDays(-daysSinceFirstStart).AddHours(-1);
            StubLog.Clear();

            AnalyticsManager.LogRewardedAdSuccess(GameEnums.RewardType.BoosterBounty);
            AnalyticsManager.LogRewardedAdSuccess(GameEnums.RewardType.BoosterBounty);
            // Two successes are still below the count of 3.
            Assert.Equal(0, Count("[Firebase] event watched_3_rewarded"));
            for (var i = 0; i < 3; i++)
            {
                AnalyticsManager.LogRewardedAdSuccess(GameEnums.RewardType.BoosterBounty);
            }

            // Five successes pass the count of 3, yet the event is reported at most once.
            Assert.Equal(reported ? 1 : 0, Count("[Firebase] event watched_3_rewarded"));
            Assert.Equal(reported ? 1 : 0, Count("[Facebook] event watched_3_rewarded"));
            // reward_success is logged for each success, whether or not the server event fires.
            Assert.Equal(5, Count("[Firebase] event reward_success {type=BoosterBounty}"));
        }

        // The run time counts in minutes when the manager is disposed (it leaves with the first scene): 90 seconds on the
        // terms of use reach an event of one minute, not one of two.
        [Fact]
        public void AppRunTimeIsCountedInMinutes()
        {
            var data = CopyServerData(Server);
            // Two run-time events: one at 1 minute and one at 2 minutes.
            File.WriteAllText(Path.Combine(data, "db", "events.json"), "{\"events\":{"
                + "\"one\":{\"event_id\":\"ran_1_minute\",\"type\":\"AppRunMinutes\",\"count\":1},"
                + "\"two\":{\"event_id\":\"ran_2_minutes\",\"type\":\"AppRunMinutes\",\"count\":2}}}");
            StartServer(data);
            // Boots straight through GameStart with the test server, then waits for the
            // terms-of-use window so the time spent on it can be controlled.
            var game = GameStart.Boot(config => config.DefaultServer = Server);
            RunUntil(() => GameStart.FindByPath("UIGdprWindow/_acceptButton") != null);
            // 90 seconds count as one whole minute, which reaches the one-minute event but not the
            // two-minute event.
            Engine.Run(90f);
            game.Click("UIGdprWindow/_acceptButton");
            RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Menu");

            Assert.Equal(1, Count("[Firebase] event ran_1_minute"));
            Assert.Equal(0, Count("[Firebase] event ran_2_minutes"));
        }
    }
}
