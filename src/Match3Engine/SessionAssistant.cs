using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Runs a level once its board is built: starts the level logic, lets chips fall and new ones
    /// come in, finds and breaks lines of three or more (four, five, L and T shapes leave a bomb
    /// or a rainbow), takes the swaps of the player, shuffles when no move is left and shows a
    /// hint after a while. The logic, the tutorials and the swap booster sit on this GameObject.
    /// </summary>
    public class SessionAssistant : MonoBehaviour
    {
        /// <summary>
        /// Where a line was found: the cell (x, y), the chip id, the number of chips and how far
        /// the horizontal (h) and vertical (v) lines reach on each side of the cell.
        /// </summary>
        public class Solution
        {
            public int x;
            public int y;
            public int id;
            public int count;
            public bool h;
            public bool v;
            public int posH;
            public int negH;
            public int posV;
            public int negV;
        }

        /// <summary>
        /// A powerup use: the cells it reaches.
        /// </summary>
        public class BombSolution : Solution
        {
            public Slot[] slots;
        }

        /// <summary>
        /// A swap of (fromX, fromY) with (toX, toY), or a powerup use when powerup is set.
        /// </summary>
        public class Move
        {
            public int fromX;
            public int fromY;
            public int toX;
            public int toY;
            public bool powerup;
            public int potencial;
            public Solution solution;
        }

        const int RAINBOW = -1;
        const float HINT_DELAY = 5f;

        public static SessionAssistant main;
        public static CollectLevelLogic logic;

        /// <summary>
        /// Counts the events of a level: each resolution of a match, each powerup use, each shuffle.
        /// Pieces use it to take one hit per event.
        /// </summary>
        public static int EventCount { get; set; }

        /// <summary>
        /// The moves left; the level logic keeps them.
        /// </summary>
        public static int MovesCount
        {
            get { return logic ? logic.MovesCount : 0; }
            set
            {
                if (logic)
                    logic.MovesCount = value;
            }
        }

        public static bool IsPlaying
        {
            get { return main && main.isPlaying; }
        }

        static readonly Dictionary<Type, List<Slot>> _selectedSlots = new Dictionary<Type, List<Slot>>();

        /// <summary>
        /// Busy counters: each ++ by a running piece of work has its --; the board is at rest only
        /// when all are zero.
        /// </summary>
        public int matching;
        public int animate;
        public int processing;
        public int waiting;

        /// <summary>
        /// Grows each time a chip is put into or taken from a slot.
        /// </summary>
        public int changes;

        public bool isPlaying;
        public bool showHint = true;

        int _movementId;
        bool _stable;
        int _stableChanges;
        int _stableEvent;
        bool _checkMoves;
        int _fruitlessShuffles;
        int _shuffleMovesCount;
        float _idleSince;
        readonly List<Chip> _swapped = new List<Chip>();

        void Awake()
        {
            main = this;
        }

        void OnDestroy()
        {
            if (main == this)
            {
                main = null;
                logic = null;
            }
        }

        /// <summary>
        /// Per-type list of slots that pieces of that type have picked as targets, so two of them
        /// do not pick the same slot.
        /// </summary>
        public static List<Slot> GetSelectedSlots(Type type)
        {
            List<Slot> list;
            if (!_selectedSlots.TryGetValue(type, out list))
            {
                list = new List<Slot>();
                _selectedSlots[type] = list;
            }
            return list;
        }

        public static void FullReset()
        {
            EventCount = 0;
            _selectedSlots.Clear();
            if (main)
            {
                main.matching = main.animate = main.processing = main.waiting = 0;
                main._swapped.Clear();
                main._stable = false;
            }
        }

        #region Session

        /// <summary>
        /// Starts the level whose board FieldAssistant has just built.
        /// </summary>
        public void StartSession(int levelNum)
        {
            if (LevelLoadController.currFieldData == null)
                return;

            StopAllCoroutines();
            FUEController.StopTutor();
            // A tutorial stopped in the middle of a step leaves its swap filter behind.
            AnimationAssistant.main.SwapChecker = null;
            if (logic)
            {
                foreach (var handler in GetComponents<LevelFinishHandler>())
                    Destroy(handler);
                Destroy(logic);
            }
            FullReset();
            _checkMoves = true;
            _fruitlessShuffles = 0;
            _idleSince = Time.time;

            HUDController.ResetToInitialState();

            // logic is set before Initialize: the mini-logics it starts use it.
            logic = gameObject.AddComponent<CollectLevelLogic>();
            logic.SequenceMode = LevelLoadController.SequenceMode != LevelSequenceMod.None;
            logic.Initialize(levelNum, LevelLoadController.currFieldData);
            logic.AddBoostersOnField();

            if (logic.SequenceMode)
                HUDController.SetSeqLevelNum(LevelLoadController.CurrSequenceNum, LevelLoadController.CurrSequenceLength);
            else
                HUDController.SetLevelNum(levelNum);

            isPlaying = true;
            showHint = true;
            ControlAssistant.UnlockInput();
            FUEController.TryStartTutor(levelNum);
            if (AudioAssistant.main)
                AudioAssistant.main.PlayMusic(Constants.FIELD_MUSIC_SOUND);
        }

        public void EndSession()
        {
            isPlaying = false;
            StopAllCoroutines();
            ControlAssistant.LockInput();
        }

        public void PauseSession()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Resumes play after a pause or after moves or time were bought: the logic's move or timer
        /// watch starts again, since it ends when the limit runs out, and the board and the HUD the
        /// pause or the window hid are shown again.
        /// </summary>
        public void ContinueSession()
        {
            if (!logic || logic.IsFinished)
                return;
            isPlaying = true;
            ControlAssistant.UnlockInput();
            logic.SoftRestart();
            HUDController.ShowHUD();
            FieldCamera.Instance.ShowField();
        }

        /// <summary>
        /// True when nothing moves, breaks or waits on the board, and nothing changed on it since
        /// the last look (a swap or a powerup may have just been made).
        /// </summary>
        public bool CanIWait()
        {
            return matching <= 0 && animate <= 0 && processing <= 0 && waiting <= 0
                && _stable && _stableChanges == changes && _stableEvent == EventCount;
        }

        public bool CanIFinish()
        {
            return CanIWait();
        }

        /// <summary>
        /// Chips fall only while none is breaking.
        /// </summary>
        public bool CanIGravity()
        {
            return matching <= 0;
        }

        public int GetMovementID()
        {
            return ++_movementId;
        }

        #endregion

        #region Board

        void Update()
        {
            var fa = FieldAssistant.main;
            if (!isPlaying || !fa || fa.field == null)
                return;

            bool active = false;
            if (CanIGravity())
            {
                SlotGravity.Reshading();
                active |= SlotGravity.Fall();
                foreach (var generator in fa.generators)
                    if (generator)
                        active |= generator.Generate();
            }
            active |= ResolveMatches();

            _stable = !active && !HasBusyChips();
            _stableChanges = changes;
            _stableEvent = EventCount;
            if (!_stable)
            {
                _checkMoves = true;
                _idleSince = Time.time;
                return;
            }
            if (!CanIWait())
            {
                _idleSince = Time.time;
                return;
            }

            if (_checkMoves)
            {
                _checkMoves = false;
                if (MovesCount != _shuffleMovesCount)
                    _fruitlessShuffles = 0;
                if (!HasAnyMove() && _fruitlessShuffles < 3)
                {
                    StartCoroutine(ShuffleRoutine());
                    return;
                }
            }

            if (showHint && Time.time - _idleSince > HINT_DELAY)
            {
                _idleSince = Time.time;
                ShowHint();
            }
        }

        bool HasBusyChips()
        {
            foreach (var chip in FieldAssistant.main.allChips)
                if (chip && chip.parentSlot && (chip.move || chip.swappingAnim))
                    return true;
            return false;
        }

        /// <summary>
        /// The id a chip matches with, or -1. atRest: only chips that stand still in their slot.
        /// </summary>
        static int MatchId(Slot s, bool atRest)
        {
            if (!s)
                return -1;
            var chip = s.GetChip();
            if (!chip || chip.lockMatch || chip.destroing || chip.powerup != Chip.PowerupType.None || chip.id < 0)
                return -1;
            if (atRest && (chip.move || chip.swappingAnim || chip.matching || s.waitChip))
                return -1;
            return chip.id;
        }

        static int[,] BuildIds(bool atRest)
        {
            var ids = new int[FieldAssistant.fieldWidth, FieldAssistant.fieldHeight];
            for (int x = 0; x < FieldAssistant.fieldWidth; x++)
                for (int y = 0; y < FieldAssistant.fieldHeight; y++)
                    ids[x, y] = MatchId(FieldAssistant.main.GetSlot(x, y), atRest);
            return ids;
        }

        /// <summary>
        /// The lines of three or more through (x, y), or null.
        /// </summary>
        static Solution GetSolution(int[,] ids, int x, int y)
        {
            int id = ids[x, y];
            if (id < 0)
                return null;
            int w = ids.GetLength(0);
            int hgt = ids.GetLength(1);
            var s = new Solution { x = x, y = y, id = id };
            while (x - s.negH - 1 >= 0 && ids[x - s.negH - 1, y] == id) s.negH++;
            while (x + s.posH + 1 < w && ids[x + s.posH + 1, y] == id) s.posH++;
            while (y - s.negV - 1 >= 0 && ids[x, y - s.negV - 1] == id) s.negV++;
            while (y + s.posV + 1 < hgt && ids[x, y + s.posV + 1] == id) s.posV++;
            s.h = s.negH + s.posH >= 2;
            s.v = s.negV + s.posV >= 2;
            if (!s.h) s.negH = s.posH = 0;
            if (!s.v) s.negV = s.posV = 0;
            if (!s.h && !s.v)
                return null;
            s.count = 1 + s.negH + s.posH + s.negV + s.posV;
            return s;
        }

        /// <summary>
        /// Breaks every line on the board in one event. The cell where the lines cross, else the
        /// chip the player moved, else the chip that came last, gets the powerup: a rainbow for a
        /// line of five, a bigger bomb for an L or T, a small bomb for a line of four.
        /// </summary>
        bool ResolveMatches()
        {
            var fa = FieldAssistant.main;
            var ids = BuildIds(true);
            var found = new List<Solution>();
            for (int x = 0; x < FieldAssistant.fieldWidth; x++)
                for (int y = 0; y < FieldAssistant.fieldHeight; y++)
                {
                    var s = GetSolution(ids, x, y);
                    if (s != null)
                        found.Add(s);
                }
            if (found.Count == 0)
                return false;

            Func<Solution, int> rank = s =>
            {
                var chip = fa.GetSlot(s.x, s.y).GetChip();
                return _swapped.Contains(chip) ? int.MaxValue : chip.movementID;
            };
            found = found.OrderByDescending(s => s.count).ThenByDescending(rank).ToList();

            EventCount++;
            var used = new bool[FieldAssistant.fieldWidth, FieldAssistant.fieldHeight];
            var near = new Dictionary<Slot, int>();
            var matched = new HashSet<Slot>();
            foreach (var s in found)
            {
                if (used[s.x, s.y])
                    continue;
                var cells = new List<Slot>();
                for (int x = s.x - s.negH; x <= s.x + s.posH; x++)
                    if (!used[x, s.y]) { used[x, s.y] = true; cells.Add(fa.GetSlot(x, s.y)); }
                for (int y = s.y - s.negV; y <= s.y + s.posV; y++)
                    if (!used[s.x, y]) { used[s.x, y] = true; cells.Add(fa.GetSlot(s.x, y)); }

                int lineH = s.h ? s.negH + s.posH + 1 : 0;
                int lineV = s.v ? s.negV + s.posV + 1 : 0;
                int powerup = Mathf.Max(lineH, lineV) >= 5 ? RAINBOW : s.h && s.v ? 1 : Mathf.Max(lineH, lineV) == 4 ? 0 : -2;

                foreach (var cell in cells)
                {
                    if (powerup != -2)
                        cell.GetChip().collapseToPowerup = true;
                    matched.Add(cell);
                }
                foreach (var cell in cells)
                    cell.ProcessMatch(true, false);
                if (powerup != -2)
                    StartCoroutine(CreatePowerupRoutine(fa.GetSlot(s.x, s.y), powerup));
            }
            // Each neighbour of the lines feels the match once.
            foreach (var cell in matched)
                foreach (var side in Utils.straightSides)
                {
                    var n = cell.GetNearSlot(side);
                    if (n && !matched.Contains(n))
                        near[n] = ids[cell.x, cell.y];
                }
            foreach (var n in near)
                n.Key.ProcessMatchNear(n.Value);
            _swapped.Clear();
            return true;
        }

        /// <summary>
        /// Waits for the chip of the cell to go, then puts the powerup there (type RAINBOW or a
        /// bomb type).
        /// </summary>
        IEnumerator CreatePowerupRoutine(Slot s, int type)
        {
            processing++;
            s.waitChip = true;
            AudioAssistant.Shot(type == RAINBOW ? Constants.RAINBOW_CREATE_SOUND : Constants.BOMB_CREATE_SOUND);
            float end = Time.time + 0.5f;
            while (s && s.GetChip() && Time.time < end)
                yield return null;
            if (s)
            {
                s.waitChip = false;
                if (!s.GetChip())
                {
                    if (type == RAINBOW)
                        s.SetChip(FieldAssistant.main.GetNewRainbow(s.x, s.y, s.transform.position));
                    else
                        FieldAssistant.main.GetNewBomb(s.x, s.y, s.transform.position, type, false);
                }
            }
            processing--;
        }

        #endregion

        #region Moves

        /// <summary>
        /// Decides a swap that has just been made (a now in b's old slot and b in a's): it stays
        /// and spends a move if two powerups mix, a powerup goes off, a line is made or it is
        /// forced. False sends the chips back.
        /// </summary>
        internal bool ResolveSwap(Chip a, Chip b, bool force)
        {
            bool powerA = a.powerup != Chip.PowerupType.None;
            bool powerB = b.powerup != Chip.PowerupType.None;
            if (powerA && powerB && BoostManager.CanMixPowerups(a, b))
            {
                MovesCount--;
                BoostManager.MixPowerups(a, b);
                return true;
            }

            var rainbow = a.powerup == Chip.PowerupType.Rainbow ? a : b.powerup == Chip.PowerupType.Rainbow ? b : null;
            if (rainbow)
            {
                var other = rainbow == a ? b : a;
                if (!other.bonus && other.powerup != Chip.PowerupType.Rainbow)
                {
                    MovesCount--;
                    EventCount++;
                    // A rainbow is held against blasts until it is swapped.
                    rainbow.lockDestroy = false;
                    rainbow.DestroyChip();
                    return true;
                }
            }
            else if (powerA || powerB)
            {
                MovesCount--;
                EventCount++;
                if (powerA)
                    a.DestroyChip();
                if (powerB)
                    b.DestroyChip();
                return true;
            }

            var ids = BuildIds(false);
            if (GetSolution(ids, a.parentSlot.slot.x, a.parentSlot.slot.y) != null || GetSolution(ids, b.parentSlot.slot.x, b.parentSlot.slot.y) != null)
            {
                _swapped.Clear();
                _swapped.Add(a);
                _swapped.Add(b);
                MovesCount--;
                return true;
            }
            if (force)
            {
                MovesCount--;
                EventCount++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether swapping the chips of a and b would make a line.
        /// </summary>
        internal bool HasSwapMatch(Slot a, Slot b)
        {
            var ids = BuildIds(false);
            return SwapMakesLine(ids, a.x, a.y, b.x, b.y) != null || SwapMakesLine(ids, b.x, b.y, a.x, a.y) != null;
        }

        /// <summary>
        /// The line made at (toX, toY) by the chip from (fromX, fromY) when the two change places.
        /// </summary>
        static Solution SwapMakesLine(int[,] ids, int fromX, int fromY, int toX, int toY)
        {
            int from = ids[fromX, fromY];
            int to = ids[toX, toY];
            if (from < 0 || to < 0 || from == to)
                return null;
            ids[fromX, fromY] = to;
            ids[toX, toY] = from;
            var s = GetSolution(ids, toX, toY);
            ids[fromX, fromY] = from;
            ids[toX, toY] = to;
            return s;
        }

        /// <summary>
        /// Every swap of two plain chips that makes a line, with the line it makes.
        /// </summary>
        public List<Move> FindMoves()
        {
            var moves = new List<Move>();
            var fa = FieldAssistant.main;
            if (!fa || fa.field == null)
                return moves;
            var ids = BuildIds(false);
            foreach (var s in fa.allSlots)
            {
                if (!fa.Swappable(s))
                    continue;
                foreach (var n in new[] { s.rightSlot, s.topSlot })
                {
                    if (!n || fa.WallBetween(s, n) || !fa.Swappable(n))
                        continue;
                    var toN = SwapMakesLine(ids, s.x, s.y, n.x, n.y);
                    if (toN != null)
                        moves.Add(new Move { fromX = s.x, fromY = s.y, toX = n.x, toY = n.y, solution = toN });
                    var toS = SwapMakesLine(ids, n.x, n.y, s.x, s.y);
                    if (toS != null)
                        moves.Add(new Move { fromX = n.x, fromY = n.y, toX = s.x, toY = s.y, solution = toS });
                }
            }
            return moves;
        }

        /// <summary>
        /// A line can be made, or a bomb set off, or a rainbow swapped.
        /// </summary>
        bool HasAnyMove()
        {
            var fa = FieldAssistant.main;
            if (FindMoves().Count > 0)
                return true;
            foreach (var bomb in fa.allBombs)
                if (bomb && bomb.GetChip().parentSlot && !fa.IsSlotLocked(bomb.GetChip().parentSlot.slot))
                    return true;
            foreach (var rainbow in fa.allRainbows)
                if (rainbow && rainbow.GetChip().parentSlot && fa.IsRainbowCanSwap(rainbow.GetChip().parentSlot.slot))
                    return true;
            return false;
        }

        /// <summary>
        /// Deals the plain chips out again until a move exists and no line stands.
        /// </summary>
        IEnumerator ShuffleRoutine()
        {
            var fa = FieldAssistant.main;
            waiting++;
            HUDController.ShowShufflePopup();
            yield return new WaitForSeconds(0.6f);

            var slots = fa.allSlots.FindAll(s =>
            {
                var c = s.GetChip();
                return c && c.powerup == Chip.PowerupType.None && !c.lockSwap && !c.lockMatch && !c.lockReplace && !fa.IsSlotLocked(s) && !s.waitChip;
            });
            var chips = slots.Select(s => s.GetChip()).ToList();
            bool done = false;
            for (int attempt = 0; attempt < 50 && !done; attempt++)
            {
                for (int i = chips.Count - 1; i > 0; i--)
                {
                    int j = UnityEngine.Random.Range(0, i + 1);
                    var t = chips[i];
                    chips[i] = chips[j];
                    chips[j] = t;
                }
                for (int i = 0; i < slots.Count; i++)
                    slots[i].SetChip(chips[i]);
                done = FindMoves().Count > 0 && !HasLine();
            }
            foreach (var chip in chips)
                chip.movementID = GetMovementID();
            _fruitlessShuffles = done ? 0 : _fruitlessShuffles + 1;
            _shuffleMovesCount = MovesCount;
            EventCount++;

            yield return new WaitForSeconds(0.6f);
            HUDController.HideShufflePopup();
            waiting--;
        }

        bool HasLine()
        {
            var ids = BuildIds(false);
            for (int x = 0; x < FieldAssistant.fieldWidth; x++)
                for (int y = 0; y < FieldAssistant.fieldHeight; y++)
                    if (GetSolution(ids, x, y) != null)
                        return true;
            return false;
        }

        void ShowHint()
        {
            var moves = FindMoves();
            if (moves.Count == 0)
                return;
            var move = moves[UnityEngine.Random.Range(0, moves.Count)];
            foreach (var s in new[] { FieldAssistant.main.GetSlot(move.fromX, move.fromY), FieldAssistant.main.GetSlot(move.toX, move.toY) })
            {
                var chip = s.GetChip();
                if (chip && chip.animation)
                {
                    chip.animation.Play(Constants.CHIP_HINT_ANIM);
                    chip.animation.PlayQueued(Constants.CHIP_IDLE_ANIM);
                }
            }
        }

        #endregion
    }
}
