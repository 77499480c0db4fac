using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Garden;
using static Game.Tests.Match3Game;

namespace Game.Tests
{
    // Level 17: 20 moves to collect 12 of fruit 3, two bombs on the board; no tutorial. (Running out of moves: LevelFlowTests.)
    [Collection("Engine")]
    public class Match3Tests
    {
        static int Line(SessionAssistant.Move m) =>
            Mathf.Max(m.solution.h ? m.solution.negH + m.solution.posH + 1 : 0, m.solution.v ? m.solution.negV + m.solution.posV + 1 : 0);

        [Fact]
        public void ASwapThatMakesALineBreaksItChipsFallTheBoardRefillsAndAMoveIsSpent()
        {
            using var game = new Match3Game();
            game.Play(17, seed: 1);
            int moves = SessionAssistant.MovesCount;
            int events = SessionAssistant.EventCount;
            // A swap that lines up the goal fruit in a row, under a chip that is not part of it.
            var move = SessionAssistant.main.FindMoves().First(m => m.solution.id == 3 && m.solution.h && !m.solution.v && Slot(m.toX, m.toY + 1));
            var above = Slot(move.toX, move.toY + 1).GetChip();

            Drag(move);

            Assert.Equal(moves - 1, SessionAssistant.MovesCount);
            Assert.True(SessionAssistant.EventCount > events);
            Assert.True(Logic.Collecting[0].collected >= 3);
            Assert.True(above.parentSlot.slot.y < move.toY + 1, "the chip above the line fell");
            Assert.All(FieldAssistant.main.allSlots, s => Assert.True(s.GetChip() && !s.GetChip().move));
        }

        [Fact]
        public void FourInALineLeavesABombThatBlowsUpTheCellsAroundIt()
        {
            using var game = new Match3Game();
            game.Play(17, seed: 2);
            SessionAssistant.Move Four() => SessionAssistant.main.FindMoves().FirstOrDefault(m => Line(m) == 4 && !(m.solution.h && m.solution.v));
            PlayUntil(() => Four() != null, m => 0);
            var bombs = FieldAssistant.main.allBombs.ToList();

            Drag(Four());
            var bomb = Assert.Single(FieldAssistant.main.allBombs.Except(bombs));
            var at = bomb.GetChip().parentSlot.slot;
            var blast = new List<BoostManager.SlotDistance>();
            BoostManager.GetExplosionMapForBomb(at.x, at.y, bomb.Radius, blast);
            var chips = blast.Select(s => s.slot.GetChip()).ToList();
            int moves = SessionAssistant.MovesCount;

            Tap(at);

            Assert.DoesNotContain(bomb, FieldAssistant.main.allBombs);
            Assert.Equal(moves - 1, SessionAssistant.MovesCount);
            Assert.Equal(4, blast.Count);
            for (int i = 0; i < blast.Count; i++)
                Assert.NotSame(chips[i], blast[i].slot.GetChip());
        }

        [Fact]
        public void MeetingTheGoalFinishesTheLevelAndTheCompleteWindowPaysTheReward()
        {
            using var game = new Match3Game();
            var player = GameController.Instance;
            int coins = player.GetCoins();
            int level = player.GetMatch3Level();
            game.Play(17, seed: 3);

            PlayUntil(() => Logic.IsComplete, m => m.solution.id == 3 ? m.solution.count : 0);

            Assert.True(Logic.IsComplete);
            var window = (UILevelCompleteWindow)Window("LevelComplete");
            Assert.True(Engine.RunUntil(window.IsWindowCompletelyOpen, 120), "the complete window opens");
            // The reward of the level's balance (50), and coins for the bombs the moves left over became.
            Assert.Equal("50", window.Bonus1Count.text);
            int forMoves = int.Parse(window.Bonus2Count.text);
            Assert.True(forMoves > 0);
            Assert.Equal(coins + 50 + forMoves, player.GetCoins());
            Assert.Equal(level + 1, player.GetMatch3Level());
        }

        // Level 17 with a roller added in the first column, rolling left: no slot lies in its path.
        [Fact]
        public void ARollerInTheFirstColumnRollingLeftBreaksWhenCharged()
        {
            using var game = new Match3Game();
            var fd = LevelLoadController.GetFieldData(17);
            fd.rollerSettings = new[] { new Match3Level.RollerSettings { xPos = 0, yPos = 0, color = 0, charge = 1, angle = 270 } };
            try
            {
                game.Play(17, seed: 1);
                var roller = (Roller)Assert.Single(FieldAssistant.main.GetCachedItems(typeof(Roller)));
                var clock = System.Diagnostics.Stopwatch.StartNew();

                // A match of its colour charges it, and it rolls off the board.
                Drag(SessionAssistant.main.FindMoves().First(m => m.solution.id == 0));

                Assert.True(Engine.RunUntil(() => !roller, 30), "the roller breaks");
                Assert.True(clock.Elapsed.TotalSeconds < 20, "the game does not freeze");
                Settle();
                Assert.True(Slot(0, 0).GetChip(), "its slot is filled again");
            }
            finally { fd.rollerSettings = null; }
        }

        // Level 15: lizards born from holes after the first move, at most 2 on the board and 2 in all.
        [Fact]
        public void NoLizardIsBornWhenThoseAlreadyOnTheBoardMeetTheLimit()
        {
            using var game = new Match3Game();
            var fd = LevelLoadController.GetFieldData(15);
            var cells = new[] { fd.GetCell(2, 1), fd.GetCell(3, 1) };
            cells[0].lizardColor = 1;
            cells[1].lizardColor = 2;
            try
            {
                game.Play(15, seed: 1);
                Assert.Equal(2, FieldAssistant.main.GetCachedItemsCount(typeof(Lizard)));

                Drag(SessionAssistant.main.FindMoves().First(m => m.fromY > 3 && m.toY > 3));

                Assert.Equal(2, FieldAssistant.main.GetCachedItemsCount(typeof(Lizard)));
            }
            finally { foreach (var c in cells) c.lizardColor = 0; }
        }

        /// <summary>The bot (a QA tool nothing in the game adds) started on the loaded level with a budget of moves.</summary>
        static void StartBot(int level, int budget)
        {
            var bot = new GameObject("Bot").AddComponent<Bot>();
            bot.LevelsLimits = new List<Bot.LevelLimit> { new Bot.LevelLimit { levelNum = level, movesLimit = budget } };
            bot.Loops = 0;
            bot.Invoke("Work", 0f);
        }

        [Fact]
        public void TheBotPlaysALevelToItsGoalsAndRecordsIt()
        {
            using var game = new Match3Game();
            game.Play(17, seed: 5);
            var stat = new GameObject("LevelStat").AddComponent<LevelStat>();

            StartBot(17, 30);

            Assert.True(Engine.RunUntil(() => Logic.IsComplete && !SessionAssistant.IsPlaying, 600), "the bot wins");
            var record = Assert.Single(stat.GetDataForLevel(17));
            Assert.True(record.moves <= 30);
            Assert.All(record.collectData, c => Assert.True(c.collected >= c.need));
        }

        // Level 20: jam to bring down to the collectors, nuts to crack, honey that spreads, ice, ropes and blocks.
        [Fact]
        public void ALevelOfSeveralMechanicsIsPlayedToEachOfItsGoals()
        {
            using var game = new Match3Game();
            game.Play(20, seed: 6);
            var fa = FieldAssistant.main;
            Assert.All(new[] { typeof(Honey), typeof(Shell), typeof(Lock), typeof(Block) }, t => Assert.Equal(2, fa.GetCachedItemsCount(t)));

            StartBot(20, 30);

            Assert.True(Engine.RunUntil(() => Logic.IsComplete && !SessionAssistant.IsPlaying, 600), "the bot wins");
            int Collected(int id) => Logic.Collecting.Single(c => c.id == id).collected;
            Assert.Equal(2, Collected(8));  // jam
            Assert.Equal(2, Collected(6));  // nuts
            // Honey: every piece, those it spread to included.
            Assert.True(Collected(16) >= 2);
            Assert.Equal(Logic.Collecting.Single(c => c.id == 16).need, Collected(16));
            Assert.All(new[] { typeof(Honey), typeof(Shell), typeof(Lock), typeof(Block) }, t => Assert.Equal(0, fa.GetCachedItemsCount(t)));
        }
    }
}
