/*
 * Plays each feature of the game through the virtual controllers and checks stages, Game1's
 * private fields, the saved high-score file and the music state. All tests share one fixture and
 * run in no set order, so each first steers from wherever the game was left, mostly through
 * ToMainMenu, OpenMenu or StartGame. Steps run on the game thread through Play. Asserts run on the
 * test thread, with values fetched through Field or Read. Planning rows are chosen with Row, and
 * their values are changed by holding the stick right or left for a set number of frames.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using static Lemonade_Ltd._360.Tests.GameFixture;

namespace Lemonade_Ltd._360.Tests
{
    /// <summary>
    /// One test for each job, played through the running game with the controller.
    /// </summary>
    [Collection("game")]
    public class JobTests
    {
        readonly GameFixture game;

        public JobTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Each access makes a trip to the game thread.
        /// </summary>
        string Stage { get { return game.Field<string>("stage"); } }

        /// <summary>
        /// From anywhere to day 1's Budget with a few glasses made at a small price.
        /// </summary>
        IEnumerable<int> StartWithSomeGlasses()
        {
            // Holds the stick right for 30 frames on the price row and again on the glasses row,
            // starting from the Budget that StartGame reaches.
            return game.StartGame().Concat(Row(1)).Concat(game.Stick(Full, 0, () => false, 30)).Concat(Row(2)).Concat(game.Stick(Full, 0, () => false, 30));
        }

        IEnumerable<int> Row(int row)
        {
            // Moves down one row per Nudge until planningSelection equals row.
            while (game.Get<int>("planningSelection") != row)
            {
                foreach (int f in game.Nudge(0, Full, () => game.Get<int>("planningSelection"))) { yield return f; }
            }
        }

        [Fact]
        public void SplashAndTitleGiveWayToStart()
        {
            // StageLog grows on the game thread, so it is copied there. Its first entries date
            // from launch, before any test played.
            List<(int frame, string stage)> log = game.Read(() => game.StageLog.Take(3).ToList());
            Assert.Equal(new[] { "SolnoRaPresents", "LemonadeLtdScreen", "START" }, log.Select(e => e.stage));
            // The splash and the title each last about 300 updates, with a spread of two frames
            // allowed.
            Assert.InRange(log[1].frame - log[0].frame, 300, 302);
            Assert.InRange(log[2].frame - log[1].frame, 300, 302);

            // Rewinds to the splash with its timer at zero and no device. Two Presses of A, six
            // frames each, can then only move the game on by skipping screens.
            game.Play(game.ToMainMenu().Concat(game.Once(() => { game.Set("stage", "SolnoRaPresents"); game.Set("screenTimer", 0); game.Set("device", null); })));
            game.Play(game.Press(A));
            Assert.Equal("LemonadeLtdScreen", Stage);
            game.Play(game.Press(A));
            Assert.Equal("START", Stage);
        }

        [Fact]
        public void StartPicksTheStorageDeviceAndWritesTheDefaultTable()
        {
            // B on Main Menu leads back to START, as the next assert shows.
            game.Play(game.ToMainMenu().Concat(game.Press(B)));
            Assert.Equal("START", Stage);
            // With the file gone, Start has to write a fresh default table.
            File.Delete(game.HighScoresFile);

            game.Play(game.Press(Start));

            Assert.Equal("Main Menu", Stage);
            HighScoreTable table = game.ReadTable();
            // Only names and balances are compared with a new ten-place table.
            Assert.Equal(new HighScoreTable(10).name, table.name);
            Assert.Equal(new HighScoreTable(10).finalBankBalance, table.finalBankBalance);
        }

        [Fact]
        public void StartOnAControllerWithNoProfileShowsTheNotice()
        {
            game.Play(game.ToMainMenu().Concat(game.Press(B)));

            // Pad 1 is PlayerIndex.Two, where SignedInGamers has no profile. Start there opens the
            // notice with state 1 and leaves the stage at START.
            game.Play(game.Press(Start, 1));
            Assert.True(game.Field<bool>("purchaseNotAllowed"));
            Assert.Equal(1, game.Field<int>("purchaseNotAllowedState"));
            Assert.Equal("START", Stage);

            game.Play(game.Press(B, 1));
            Assert.False(game.Field<bool>("purchaseNotAllowed"));
            Assert.Equal("START", Stage);
        }

        [Fact]
        public void MainMenuSelectionWrapsAndOpensAfterItsDelay()
        {
            // Holds up until the top entry is selected. One nudge up then wraps to the last entry,
            // 3, and one nudge down wraps back to 0.
            game.Play(game.ToMainMenu().Concat(game.Stick(0, -Full, () => game.Get<int>("mainMenuSelection") == 0)));
            game.Play(game.Nudge(0, -Full, () => game.Get<int>("mainMenuSelection")));
            Assert.Equal(3, game.Field<int>("mainMenuSelection"));
            game.Play(game.Nudge(0, Full, () => game.Get<int>("mainMenuSelection")));
            Assert.Equal(0, game.Field<int>("mainMenuSelection"));

            // After A the stage stays Main Menu through the Press's six frames and changes within
            // the next 30. It becomes TrialBegin because Guide starts in trial mode.
            game.Play(game.Press(A));
            Assert.Equal("Main Menu", Stage);
            game.Play(game.Until(() => game.Get<string>("stage") != "Main Menu", 30));
            Assert.Equal("TrialBegin", Stage);

            // ToMainMenu presses B on TrialBegin, and B on Main Menu leads to START.
            game.Play(game.ToMainMenu().Concat(game.Press(B)));
            Assert.Equal("START", Stage);
        }

        [Fact]
        public void InstructionsOpenAndBGoesBack()
        {
            game.Play(game.OpenMenu(1));
            Assert.Equal("Help", Stage);
            game.Play(game.Press(B));
            Assert.Equal("Main Menu", Stage);
        }

        [Fact]
        public void HighscoresShowTheTableFromTheFile()
        {
            game.Play(game.ToMainMenu());
            HighScoreTable written = new HighScoreTable(10);
            // Sixteen characters, the same length as every default name.
            written.name[0] = "Written By Test ";
            // Written on the test thread while the game sits on Main Menu.
            using (FileStream stream = File.Create(game.HighScoresFile)) { new XmlSerializer(typeof(HighScoreTable)).Serialize(stream, written); }

            game.Play(game.OpenMenu(2));

            Assert.Equal("Highscores", Stage);
            // LoadHighScores runs on the game thread and must return the names just written.
            Assert.Equal(written.name, game.Read(() => game.Game.LoadHighScores()).name);
            game.Play(game.Press(B));
            Assert.Equal("Main Menu", Stage);
        }

        [Fact]
        public void ExitInTrialModeShowsTheTrialExitScreen()
        {
            game.Play(game.OpenMenu(3));
            Assert.Equal("Exit", Stage);

            // In trial mode A on Exit leads to TrialExit, and a second A keeps it there; only B
            // leaves, to Main Menu.
            game.Play(game.Press(A));
            Assert.Equal("TrialExit", Stage);
            game.Play(game.Press(A));
            Assert.Equal("TrialExit", Stage);

            game.Play(game.Press(B));
            Assert.Equal("Main Menu", Stage);
        }

        [Fact]
        public void BeginGameInTrialModeOffersPurchaseThenTheTrial()
        {
            game.Play(game.OpenMenu(0));
            Assert.Equal("TrialBegin", Stage);

            // A on TrialBegin opens the purchase notice with state 0, where Start on a pad with no
            // profile gave state 1.
            game.Play(game.Press(A));
            Assert.True(game.Field<bool>("purchaseNotAllowed"));
            Assert.Equal(0, game.Field<int>("purchaseNotAllowedState"));
            game.Play(game.Press(B));
            Assert.False(game.Field<bool>("purchaseNotAllowed"));

            game.Play(game.Press(X));
            Assert.Equal("Game Setup", Stage);
        }

        [Fact]
        public void GameSetupBuildsTheCompanyName()
        {
            // Enters Game Setup and backs out with B before entering it again for the checks.
            game.Play(game.OpenMenu(0).Concat(game.Press(X)).Concat(game.Press(B)));
            Assert.Equal("Main Menu", Stage);
            game.Play(game.OpenMenu(0).Concat(game.Press(X)));
            // The array is fetched once. Its elements are read later on the game thread, through
            // Read and the step closures.
            Initial[] initials = game.Field<Initial[]>("companyNameInitial");

            // 150 frames are enough to reach either end. The asserts show the selection stops at 0
            // and at 15, sixteen initials in all.
            game.Play(game.Stick(-Full, 0, () => false, 150));
            Assert.Equal(0, game.Field<int>("initialSelection"));
            game.Play(game.Stick(Full, 0, () => false, 150));
            Assert.Equal(15, game.Field<int>("initialSelection"));

            // First holds up until the last initial is 0, a space. One nudge up then wraps it to
            // "z", and one nudge down wraps it back, as InitialsWrapBothWays expects.
            game.Play(game.Stick(0, -Full, () => initials[15].initialValue == 0));
            game.Play(game.Nudge(0, -Full, () => initials[15].initialValue));
            Assert.Equal("z", game.Read(() => initials[15].initial));
            game.Play(game.Nudge(0, Full, () => initials[15].initialValue));
            Assert.Equal(" ", game.Read(() => initials[15].initial));

            game.Play(game.Press(A));
            Assert.Equal("Budget", Stage);
            Assert.Equal(1, game.Field<int>("currentDay"));
            // The company name is the sixteen initials joined in order.
            Assert.Equal(string.Concat(initials.Select(i => i.initial)), game.Field<string>("companyName"));
        }

        [Fact]
        public void BudgetSetsTheDayWithinItsLimitsAndReports()
        {
            // Row 0 holds the signs, and 60 frames to the right take them to 8, the count asserted
            // below.
            game.Play(game.StartGame().Concat(Row(0)).Concat(game.Stick(Full, 0, () => false, 60)));
            day today = game.Read(() => game.Today);
            Assert.Equal(8, today.numberOfSigns);
            string report = game.Field<string>("dailyFinancialReportText");
            // Eight signs cost $2.00 and the account shows $0.00, which matches the 200-cent start
            // that the bank check below also uses.
            Assert.Contains("Advertising:  $ 2.00", report);
            Assert.Contains("NOT POSSIBLE", report);
            Assert.Contains("BANK ACCOUNT:   $  0.00", report);

            // Row 1 is the price, and 330 frames to the right are long enough to reach 100 cents.
            game.Play(Row(1).Concat(game.Stick(Full, 0, () => false, 330)));
            Assert.Equal(100, today.pricePerGlass);
            // Signs go back down over 60 frames, then the glasses are raised for 330 frames. The
            // count stops at what 200 cents buy: with costPerGlass 13, 200 / 13 = 15 glasses.
            game.Play(Row(0).Concat(game.Stick(-Full, 0, () => false, 60)).Concat(Row(2)).Concat(game.Stick(Full, 0, () => false, 330)));
            int glasses = 200 / today.costPerGlass;
            Assert.Equal(glasses, today.numberOfGlassesMade);
            report = game.Field<string>("dailyFinancialReportText");
            // Break-even glasses at 100 cents each, rounded up: 15 glasses at 13 cents cost 195,
            // and (195 + 99) / 100 = 2.
            int breakEven = (glasses * today.costPerGlass + 99) / 100;
            Assert.Contains("=           " + breakEven + " Glass", report);
            // The bank holds 200 cents less the stock, formatted with width 3, so 200 - 195 = 5
            // shows as "$  0.05".
            Assert.Contains("BANK ACCOUNT:   " + game.Read(() => game.Game.FormatFinance(200 - glasses * today.costPerGlass, 3, false)), report);

            game.Play(game.Press(A));
            Assert.Equal("Day", Stage);
        }

        [Fact]
        public void DayRunsTheClockWhileTheGlassesRunDown()
        {
            game.Play(StartWithSomeGlasses());
            day today = game.Read(() => game.Today);
            var frames = new List<(int clock, float remaining, int shown)>();
            GameObject[] glasses = game.Field<GameObject[]>("lemonadeGlass");

            game.Play(game.Press(A).Concat(game.Until(() =>
            {
                // Runs inside Until's condition on the game thread, so one entry is taken per
                // update of the day.
                frames.Add((game.Get<int>("clock"), game.Get<float>("numberOfRemainingGlasses"), glasses.Count(g => g.alive)));
                return game.Get<string>("stage") == "EndOfDayReport";
            }, 300)));

            // The clock rises by exactly one each update, and its last value, on the frame the
            // stage becomes EndOfDayReport, is 240.
            Assert.Equal(Enumerable.Range(frames[0].clock, frames.Count), frames.Select(f => f.clock));
            Assert.Equal(240, frames.Last().clock);
            // Drops that final report frame and keeps only the frames of the day itself.
            List<(int clock, float remaining, int shown)> day = frames.Take(frames.Count - 1).ToList();
            Assert.All(day.Zip(day.Skip(1)), p => Assert.True(p.Second.remaining <= p.First.remaining));
            // The glasses shown are the remaining count rounded up, so 4.2 remaining shows 5.
            Assert.All(day, f => Assert.Equal((int)System.Math.Ceiling(f.remaining), f.shown));
            // At clock 120, half of 240, half the potential sales have gone: 20 made with 30
            // potential leave 20 - 15 = 5, and 0 whenever sales would pass what was made. It is
            // compared to three decimal places.
            float expected = System.Math.Max(0, today.numberOfGlassesMade - 120 / 240f * today.potentialNumberOfGlassesSold);
            Assert.Equal(expected, day.Single(f => f.clock == 120).remaining, 3);
        }

        [Fact]
        public void EndOfDayReportShowsTheDaysFigures()
        {
            game.Play(StartWithSomeGlasses());
            // One more frame passes after the report appears, before its text is read.
            game.Play(game.Press(A).Concat(game.Until(() => game.Get<string>("stage") == "EndOfDayReport", 300)).Concat(game.Frames(1)));
            day today = game.Read(() => game.Today);

            string report = game.Field<string>("dailyFinancialReportText");
            Assert.Contains("Glasses Sold:       " + today.numberOfGlassesSold + "\n", report);
            // Glasses sold times the price, each amount formatted with widths 1 and 2.
            Assert.Contains(" x " + game.Read(() => game.Game.FormatFinance(today.pricePerGlass, 1, false)) + " = " + game.Read(() => game.Game.FormatFinance(today.income, 2, false)), report);
            // The signed form puts a space before a positive profit, where a minus would go.
            Assert.Contains("PROFIT:         " + game.Read(() => game.Game.FormatFinance(today.profit, 2, true)), report);
            Assert.EndsWith("BANK ACCOUNT:   " + game.Read(() => game.Game.FormatFinance(today.bankBalance, 3, false)), report);
        }

        [Fact]
        public void OverallReportLeadsToTheNextDayOrBackToStart()
        {
            // PlayDay ends on Overall Report. B goes back to EndOfDayReport, and A returns to
            // Overall Report.
            game.Play(game.StartGame().Concat(game.PlayDay()));
            Assert.Equal("Overall Report", Stage);
            game.Play(game.Press(B));
            Assert.Equal("EndOfDayReport", Stage);
            game.Play(game.Press(A));
            int balance = game.Read(() => game.Today.bankBalance);

            game.Play(game.Press(A));
            Assert.Equal("Budget", Stage);
            Assert.Equal(2, game.Field<int>("currentDay"));
            // Day 2 starts with day 1's closing balance.
            Assert.Equal(balance, game.Read(() => game.Today.startingBankBalance));

            // With the balance set to 0 on day 2's Overall Report, A ends the game at START
            // instead of opening another Budget.
            game.Play(game.PlayDay().Concat(game.Once(() => game.Today.bankBalance = 0)).Concat(game.Press(A)));
            Assert.Equal("START", Stage);
        }

        [Fact]
        public void TrialStopsAfterTenDays()
        {
            game.Play(game.StartGame());
            // Nine days, each ended with A to the next Budget, then day 10 played up to its
            // Overall Report.
            for (int day = 1; day < 10; day++) { game.Play(game.PlayDay().Concat(game.Press(A))); }
            game.Play(game.PlayDay());
            Assert.Equal(10, game.Field<int>("currentDay"));

            game.Play(game.Press(A));
            // In trial mode, A after day 10 shows TrialContinue instead of day 11, and B goes to
            // Highscores.
            Assert.Equal("TrialContinue", Stage);
            game.Play(game.Press(B));
            Assert.Equal("Highscores", Stage);
        }

        [Fact]
        public void FullGameEndsInTheHighScoreTable()
        {
            // Guide is static and shared by every test, so finally restores trial mode even when
            // an assert fails.
            Guide.SimulateTrialMode = false;
            try
            {
                game.Play(game.StartGame());
                for (int day = 1; day < 30; day++) { game.Play(game.PlayDay().Concat(game.Press(A))); }
                // A balance of 1600000 on day 30 is above every default entry, so the company
                // should head the table.
                game.Play(game.PlayDay().Concat(game.Once(() => game.Today.bankBalance = 1600000)));
                Assert.Equal(30, game.Field<int>("currentDay"));

                game.Play(game.Press(A));

                Assert.Equal("Highscores", Stage);
                HighScoreTable table = game.ReadTable();
                Assert.Equal(game.Field<string>("companyName"), table.name[0]);
                Assert.Equal(1600000, table.finalBankBalance[0]);
            }
            finally { Guide.SimulateTrialMode = true; }
        }

        [Fact]
        public void PauseSwitchesTheMusicAndLeavesOrResumes()
        {
            // Start on Budget pauses. X stops the music, and a second X starts it again.
            game.Play(game.StartGame().Concat(game.Press(Start)));
            Assert.True(game.Field<bool>("gamePaused"));

            game.Play(game.Press(X));
            Assert.Equal(MediaState.Stopped, game.Read(() => MediaPlayer.State));
            game.Play(game.Press(X));
            Assert.Equal(MediaState.Playing, game.Read(() => MediaPlayer.State));

            // A resumes on the same stage; Start followed by B unpauses and leaves to Main Menu.
            game.Play(game.Press(A));
            Assert.False(game.Field<bool>("gamePaused"));
            Assert.Equal("Budget", Stage);
            game.Play(game.Press(Start).Concat(game.Press(B)));
            Assert.False(game.Field<bool>("gamePaused"));
            Assert.Equal("Main Menu", Stage);
        }
    }
}
