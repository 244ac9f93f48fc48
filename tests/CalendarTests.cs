/*
 * Tests the daily-picture calendar against a copy of the server data in which only the chosen
 * daily pictures remain, each dated relative to today. BootWithDailies rewrites that copy, starts
 * a server on it, boots and opens the daily tab. Cell maps a date to its grid item, and State
 * reads that item's private state by reflection. Dates come from DateTime.Today, so some tests
 * branch on month boundaries.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Briralix.Ixvatec;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class CalendarTests : TestGame
    {
        // Boots against the sample data whose only daily pictures are the given ones, each on today plus its days.
        private GameStart BootWithDailies(params (string key, int days)[] dailies)
        {
            var data = CopyServerData(Server);
            var path = Path.Combine(data, "db", "images.json");
            var images = (JObject)JObject.Parse(File.ReadAllText(path))["images"];
            // ToList takes a snapshot, so removing properties does not change the sequence being
            // enumerated. Pictures not marked daily are left as they are.
            foreach (var image in images.Properties().Where(p => (bool?)p.Value["daily"] == true).ToList())
            {
                // A key that was not asked for yields the default tuple, whose key is null, so
                // that daily picture is removed.
                var daily = dailies.FirstOrDefault(d => d.key == image.Name);
                if (daily.key == null) image.Remove();
                else image.Value["daily_date"] = DateTime.Today.AddDays(daily.days).ToString("yyyy-MM-dd");
            }

            // Only the images object is written back, so any other top-level key of the file is
            // not kept.
            File.WriteAllText(path, new JObject(new JProperty("images", images)).ToString());
            StartServer(data);
            var game = Boot();
            game.Click("UIMainTabBar/_dailyButton");
            return game;
        }

        // The calendar cell of a day of the month shown.
        private static string Cell(DateTime date)
        {
            var first = new DateTime(date.Year, date.Month, 1);
            // Counts the blank cells before the first of the month, starting from the culture's
            // first weekday. Adding 7 keeps the modulo from going negative. With weeks starting
            // Monday and a month starting Sunday: (0 - 1 + 7) % 7 = 6, so the 1st is Item7 and the
            // 10th is Item16.
            var offset = ((int)first.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            return "CalendarController/Item" + (offset + date.Day);
        }

        private static CalendarDateItem.States State(DateTime date)
        {
            var item = GameStart.FindByPath(Cell(date)).GetComponent<CalendarDateItem>();
            // Reads the private field named state. If that field is renamed, GetField returns null
            // and this line throws.
            return (CalendarDateItem.States)typeof(CalendarDateItem).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
        }

        [Fact]
        public void CalendarShowsThisMonthsDailyPicturesAndADayOpensItsPicture()
        {
            var game = BootWithDailies(("img_daily_11", 0));
            var today = DateTime.Today;
            // Picks a neighbouring day in the same month, so both cells are on the page shown.
            var other = today.Day == 1 ? today.AddDays(1) : today.AddDays(-1);
            Assert.Equal(CalendarDateItem.States.unlocked, State(today));
            Assert.Equal(CalendarDateItem.States.unavailable, State(other));

            game.Click(Cell(today) + "/_button");
            RunUntil(() => SceneManager.GetActiveScene().name == "Main");
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.Equal("img_daily_11", RuntimeGameConfig.ImageItemKey);
            Assert.Equal(today, RuntimeGameConfig.DailyDate);
        }

        [Fact]
        public void MonthButtonsMoveOnlyWithinTheMonthsOfTheDailyPictures()
        {
            var today = DateTime.Today;
            var oldest = today.AddMonths(-2);
            // The oldest picture is dated two months back. For example, from 15 March in a
            // non-leap year that is 15 January, -59 days. The test expects Click to report false
            // at both ends of that range.
            var game = BootWithDailies(("img_daily_nov", (oldest - today).Days), ("img_daily_11", 0));
            Assert.False(game.Click("CalendarController/nextMonthButton"));

            Assert.True(game.Click("CalendarController/prevMonthButton"));
            Assert.True(game.Click("CalendarController/prevMonthButton"));
            Assert.Equal(CalendarDateItem.States.unlocked, State(oldest));
            Assert.False(game.Click("CalendarController/prevMonthButton"));

            Assert.True(game.Click("CalendarController/nextMonthButton"));
            Assert.True(game.Click("CalendarController/nextMonthButton"));
            Assert.Equal(CalendarDateItem.States.unlocked, State(today));
            Assert.False(game.Click("CalendarController/nextMonthButton"));
        }

        [Fact]
        public void DailyListKeepsOnePictureADayUpToTomorrowAndTomorrowsIsLocked()
        {
            // two pictures today (the first sent stays), one tomorrow, one the day after
            var game = BootWithDailies(("img_daily_10", 0), ("img_daily_11", 0), ("img_daily_12", 1), ("img_daily_7", 2));
            var daily = Resolve<RuntimeGameConfig>().DailyImages;
            var tomorrow = DateTime.Today.AddDays(1);
            if (tomorrow.Day == 1)
            {
                // the last day of a month shows no picture of the next
                Assert.Equal(new[] { "img_daily_10" }, daily.Keys);
                return;
            }

            // img_daily_11, the second picture sent for today, and img_daily_7, two days ahead,
            // are both left out. The keys are expected in exactly this order.
            Assert.Equal(new[] { "img_daily_12", "img_daily_10" }, daily.Keys);
            Assert.True(daily["img_daily_12"].Premium);
            Assert.False(daily["img_daily_10"].Premium);
            Assert.Equal(CalendarDateItem.States.locked, State(tomorrow));

            game.Click(Cell(tomorrow) + "/_button");
            Assert.True(UIPaidBannerManager.Instance.gameObject.activeInHierarchy);
            Engine.Run(1f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }
    }
}
