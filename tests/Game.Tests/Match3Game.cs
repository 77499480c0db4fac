using System;
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game started as the host starts it (Garden), then a level started from the garden as its play button does
    /// (SceneLoader.TryStartMatch3 → Match3Scene). Play loads a level as the level-select window does, with Random
    /// seeded; Drag and Tap are the player's touches on the board.
    /// </summary>
    public sealed class Match3Game : IDisposable
    {
        readonly Garden _garden = new Garden();

        public Match3Game()
        {
            Assert.True(_garden.Running, "the garden runs");
            SceneLoader.Instance.TryStartMatch3();
            Assert.True(Engine.RunUntil(() => FieldCamera.HasInstance && FieldCamera.Instance.IsFieldShown && SessionAssistant.IsPlaying, 30),
                "the level runs");
        }

        public static CollectLevelLogic Logic => SessionAssistant.logic;
        public static Slot Slot(int x, int y) => FieldAssistant.main.GetSlot(x, y);

        /// <summary>Loads level n with Random seeded and waits for its board to settle.</summary>
        public void Play(int level, int seed)
        {
            UnityEngine.Random.InitState(seed);
            LevelLoadController.LoadLevel(level);
            FieldCamera.Instance.ShowField();
            Settle();
        }

        /// <summary>Runs frames until nothing moves, breaks or waits on the board.</summary>
        public static void Settle()
        {
            Engine.Frame();
            Assert.True(Engine.RunUntil(() => SessionAssistant.main.CanIWait(), 60), "the board settles");
        }

        static Vector3 OnScreen(Slot s) => FieldCamera.Instance.camera.WorldToScreenPoint(s.transform.position);

        /// <summary>The player's finger pressed on one slot and moved onto the other, then lifted.</summary>
        public static void Drag(Slot from, Slot to)
        {
            Input.mousePosition = OnScreen(from);
            Input.SetMouseButton(0, true);
            Engine.Frame();
            Input.mousePosition = OnScreen(to);
            Engine.Frame();
            Input.SetMouseButton(0, false);
            Settle();
        }

        public static void Drag(SessionAssistant.Move move) => Drag(Slot(move.fromX, move.fromY), Slot(move.toX, move.toY));

        /// <summary>The player's tap on a slot.</summary>
        public static void Tap(Slot s)
        {
            Input.mousePosition = OnScreen(s);
            Input.SetMouseButton(0, true);
            Engine.Frame();
            Input.SetMouseButton(0, false);
            Settle();
        }

        /// <summary>Plays the swap that scores best (ties: the first found) until done or no move is left.</summary>
        public static void PlayUntil(Func<bool> done, Func<SessionAssistant.Move, int> score)
        {
            while (!done() && SessionAssistant.MovesCount > 0 && SessionAssistant.IsPlaying)
            {
                var moves = SessionAssistant.main.FindMoves();
                Assert.NotEmpty(moves);
                Drag(moves.OrderByDescending(score).First());
            }
        }

        public void Dispose() => _garden.Dispose();
    }
}
