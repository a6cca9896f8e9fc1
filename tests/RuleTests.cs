/*
 * Checks the game's rules one at a time. DayRuleTests build day, Initial and HighScoreTable
 * objects directly and call their methods with no game running. Begin and Calculate set only the
 * fields that the rule under test reads. GameRuleTests need Game1's own methods, so they join the
 * shared fixture and call those methods on the game thread through Read and Play. The high-score
 * test rewrites the saved table there.
 */
using System;
using System.IO;
using System.Linq;

namespace Lemonade_Ltd._360.Tests
{
    /// <summary>
    /// The rules of a day, the name letters and the high-score table.
    /// </summary>
    public class DayRuleTests
    {
        static day Begin(int roll, int forecastOffset)
        {
            // weather starts as the raw roll and weatherForecastNumber as the offset, and BeginDay
            // replaces both.
            day d = new day { weather = roll, weatherForecastNumber = forecastOffset };
            d.BeginDay();
            return d;
        }

        static day Calculate(int level, int signs, int price, int made)
        {
            // The starting balance is fixed at 500 so bank figures can be checked: 150 in expenses
            // leave 350 before profit.
            day d = new day { weather = level, numberOfSigns = signs, pricePerGlass = price, numberOfGlassesMade = made, startingBankBalance = 500 };
            d.calculateDay();
            return d;
        }

        [Fact]
        public void BeginDayFoldsTheRollOntoLevels()
        {
            // Rolls 5, 12 and 20 fold to levels 4, 7 and 10.
            Assert.Equal(4, Begin(5, 3).weather);
            Assert.Equal(7, Begin(12, 3).weather);
            Assert.Equal(10, Begin(20, 3).weather);
            Assert.Equal("Cloudy", Begin(5, 3).weatherDescription);
            Assert.Equal("Stormy", Begin(0, 3).weatherDescription);
        }

        [Fact]
        public void ForecastIsAnOffsetFromTheLevelClampedToOneToTen()
        {
            // Roll 10 with offset 1 forecasts 5, "Cool". Roll 0 forecasts 1 with offset 0 or 3,
            // and roll 20 with offset 6 forecasts 10, the clamp at each end.
            Assert.Equal(5, Begin(10, 1).weatherForecastNumber);
            Assert.Equal("Cool", Begin(10, 1).weatherForecast);
            Assert.Equal(9, Begin(13, 4).weatherForecastNumber);
            Assert.Equal(1, Begin(0, 0).weatherForecastNumber);
            Assert.Equal(1, Begin(0, 3).weatherForecastNumber);
            Assert.Equal(10, Begin(20, 6).weatherForecastNumber);
        }

        [Fact]
        public void SalesAreCappedAtTheGlassesMadeAndNeedWeather()
        {
            // Potential sales may pass the 5 glasses made, yet only 5 are sold. Weather 0 sells
            // none, even with ten signs.
            Assert.True(Calculate(10, 0, 10, 5).potentialNumberOfGlassesSold > 5);
            Assert.Equal(5, Calculate(10, 0, 10, 5).numberOfGlassesSold);
            Assert.Equal(0, Calculate(0, 10, 10, 50).numberOfGlassesSold);
        }

        [Fact]
        public void SignsCountInPairs()
        {
            // One sign gives a factor of 1, two and three give the same factor, and eight give 3.
            Assert.Equal(1f, Calculate(5, 1, 10, 0).signsFactor);
            Assert.Equal(Calculate(5, 2, 10, 0).signsFactor, Calculate(5, 3, 10, 0).signsFactor);
            Assert.Equal(3f, Calculate(5, 8, 10, 0).signsFactor);
        }

        [Fact]
        public void MoneyFiguresFollowFromTheChoices()
        {
            // Two signs cost 50 and ten glasses 100, 150 in all. Profit is income less 150, and
            // the bank holds 500 plus profit.
            day d = Calculate(8, 2, 25, 10);
            Assert.Equal(50, d.advertisingExpenses);
            Assert.Equal(100, d.stockExpenses);
            Assert.Equal(150, d.totalExpenses);
            Assert.Equal(d.numberOfGlassesSold * 25, d.income);
            Assert.Equal(d.income - 150, d.profit);
            Assert.Equal(500 + d.profit, d.bankBalance);
            Assert.Equal(350, d.bankBalanceBeforeProfit);
        }

        [Fact]
        public void BreakEvenPointRoundsUp()
        {
            // 130 / 25 is 5.2, rounded up to 6; 125 / 25 is exactly 5.
            Assert.Equal(6, new day { totalExpenses = 130, pricePerGlass = 25 }.BreakEvenPoint());
            Assert.Equal(5, new day { totalExpenses = 125, pricePerGlass = 25 }.BreakEvenPoint());
        }

        [Fact]
        public void InitialsWrapBothWays()
        {
            // Values run from 0 to 56: 57 wraps to 0, a space, and -1 wraps to 56, "z".
            Initial past = new Initial { initialValue = 57 };
            past.makeInitial();
            Assert.Equal((0, " "), (past.initialValue, past.initial));
            Initial before = new Initial { initialValue = -1 };
            before.makeInitial();
            Assert.Equal((56, "z"), (before.initialValue, before.initial));
        }

        [Fact]
        public void HighScoreTableRepeatsTheLowestEntryPastTenPlaces()
        {
            // Twelve places are requested. The tenth keeps its default name, and places 11 and 12
            // both hold "   Lemon Shack  " at 2000.
            HighScoreTable table = new HighScoreTable(12);
            Assert.Equal(" mmm... Lemonade", table.name[9]);
            Assert.Equal(new[] { "   Lemon Shack  ", "   Lemon Shack  " }, table.name.Skip(10));
            Assert.Equal(new[] { 2000, 2000 }, table.finalBankBalance.Skip(10));
        }
    }

    /// <summary>
    /// The rules that Game1's own methods carry, called on the running game's thread.
    /// </summary>
    [Collection("game")]
    public class GameRuleTests
    {
        readonly GameFixture game;

        public GameRuleTests(GameFixture game) { this.game = game; }

        [Fact]
        public void FinanceKeepsTheSignBelowOneUnitAndPads()
        {
            // -50 keeps its minus though the dollars are 0. Width 3 pads the dollars to three
            // characters, as in "-$ 12.34", and true puts a space before a positive amount.
            Assert.Equal("-$0.50", game.Read(() => game.Game.FormatFinance(-50, 1, false)));
            Assert.Equal("-$ 12.34", game.Read(() => game.Game.FormatFinance(-1234, 3, false)));
            Assert.Equal(" $2.50", game.Read(() => game.Game.FormatFinance(250, 1, true)));
            Assert.Equal("$  0.05", game.Read(() => game.Game.FormatFinance(5, 3, false)));
        }

        [Fact]
        public void TimeCountsFromNine()
        {
            // The argument counts minutes from 09:00: 150 is 11:30 and 480 is 17:00.
            Assert.Equal("09:00", game.Read(() => game.Game.FormatTime(0)));
            Assert.Equal("11:30", game.Read(() => game.Game.FormatTime(150)));
            Assert.Equal("17:00", game.Read(() => game.Game.FormatTime(480)));
        }

        [Fact]
        public void SubmittedScoreGoesAboveTheFirstItStrictlyBeats()
        {
            game.Play(game.ToMainMenu());
            File.Delete(game.HighScoresFile);
            game.Play(game.Once(() =>
            {
                // Resets the file to the ten default places before the two scores are submitted.
                game.Game.SaveHighScores(new HighScoreTable(10));
                game.Game.SubmitHighscore("Even Lemons Inc.", 14000);
                game.Game.SubmitHighscore("Top Lemons Inc. ", 20000);
            }));
            HighScoreTable table = game.ReadTable();
            // 14000 ties the default 14000 entry and goes below it, and 20000 goes on top;
            // together they push the two lowest entries off the bottom.
            Assert.Equal(new[] { "Top Lemons Inc. ", "  Lemonade Ltd. ", "   Lemon Corp.  ", "Even Lemons Inc." }, table.name.Take(4));
            Assert.Equal(new[] { 20000, 15000, 14000, 14000, 13000, 12000, 11000, 10000, 8000, 6000 }, table.finalBankBalance);

            // 100 beats no entry, so the table stays the same.
            game.Play(game.Once(() => game.Game.SubmitHighscore("Low Lemons Inc. ", 100)));
            Assert.Equal(table.name, game.ReadTable().name);
            Assert.Equal(table.finalBankBalance, game.ReadTable().finalBankBalance);

            game.Play(game.Once(() =>
            {
                // 7000 beats the last entry, 6000, and takes place 10. Then 7500 beats 7000 and
                // takes place 10 in turn, pushing 7000 off.
                game.Game.SubmitHighscore("A&LemonadeLtd...", 7000);
                game.Game.SubmitHighscore("B.LemonadeLtd...", 7500);
            }));
            Assert.Equal("B.LemonadeLtd...", game.ReadTable().name[9]);
        }

        [Fact]
        public void CostPerGlassFollowsTheDayBefore()
        {
            // SetupWeather runs on the game thread, and the days array is read there.
            day[] days = game.Read(() => { game.Game.SetupWeather(); return game.Get<day[]>("dayNumber"); });
            Assert.All(days, d => Assert.InRange(d.weather, 0, 10));
            for (int i = 1; i < days.Length; i++)
            {
                // Each day's cost comes from the weather of the day before: weather 5 gives
                // (int)(5 * 5.5^0.6) = (int)13.9 = 13. Day 0 is not checked.
                Assert.Equal((int)(5 * Math.Pow(days[i - 1].weather + 0.5, 0.6)), days[i].costPerGlass);
            }
        }
    }
}
