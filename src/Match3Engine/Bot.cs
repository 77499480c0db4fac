/*
 * Plays match-3 levels automatically. Each pass of a coroutine gets the legal swaps from
 * SessionAssistant and adds bomb and rainbow activations. It then raises each move's potencial
 * with one pass per goal or obstacle present on the field, and plays the highest-scoring move as a
 * tap or a swap. The scoring passes share only the move list and only add weighted counts from the
 * public cost fields, so their order doesn't change the totals. When the level logic reports
 * completion, the bot saves moves and collection progress to LevelStat and ends the session.
 * Through Invoke by method name it then replays the level or loads the next one, each time via
 * Work, which must run before WorkRoutine so collectLogic is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Keeps its run state in instance fields: the collection logic captured by Work, the number of
    /// finished runs of the current level, and the move budget applied when a run starts. All work
    /// happens on the main thread through one coroutine and Invoke callbacks.
    /// </summary>
    public class Bot : MonoBehaviour
    {
        /// <summary>
        /// Serializable so Unity can show entries of LevelsLimits in the inspector; each entry sets
        /// the move budget for one level number.
        /// </summary>
        [System.Serializable]
        public class LevelLimit
        {
            public int levelNum;
            public int movesLimit;
        }

        /// <summary>
        /// Searched with Find by level number, so when two entries share a level the first one
        /// wins; a level with no entry gets 200 moves.
        /// </summary>
        public List<LevelLimit> LevelsLimits;
        /// <summary>
        /// Number of extra plays of a level. With Loops = 1 a level is played twice, because a
        /// restart happens while the incremented elapsed count is still at most Loops.
        /// </summary>
        public int Loops = 1;
        /// <summary>
        /// When set, the next level number is loaded after the last replay and elapsed is reset;
        /// when clear, nothing more is invoked after the last replay.
        /// </summary>
        public bool AllLevels;
        /// <summary>
        /// Seconds handed to Utils.WaitFor together with CanIWait after each move.
        /// </summary>
        public float MovesDelay = 0.5f;
        /// <summary>
        /// Despite its name, BombCost weights the bonus for plain matches longer than three chips,
        /// not bomb moves; the remaining costs multiply the counts found by the scoring pass that
        /// takes them.
        /// </summary>
        public int BombCost = 3;
        public int ChipCost = 3;
        public int GrassCost = 3;
        public int JuiceCost = 3;
        /// <summary>
        /// Applied per locked juice slot inside a powerup's blast, in
        /// CalcMovesPotencialForUnlockJuices.
        /// </summary>
        public int JuiceUnlockCost = 8;
        /// <summary>
        /// Applied per locked cell found in a juice's column under a match, as cost2 of
        /// CalcMovesPotencialForJuiceCollect.
        /// </summary>
        public int ChipUnderJuiceUnlockCost = 8;
        public int BlockCost = 3;
        public int StoneCost = 3;
        public int HoneyCost = 3;
        public int FruitboxCost = 3;
        public int BottleCost = 3;
        public int IceCost = 3;
        public int JewelCost = 3;
        public int LizardFallCost = 3;
        public int LockCost = 3;

        /// <summary>
        /// Static, so it holds whichever bot last ran Work.
        /// </summary>
        private static Bot WorkingInstance;
        /// <summary>
        /// Same object as SessionAssistant.logic when Work ran; its Collecting array drives both
        /// the collect scoring and the saved progress.
        /// </summary>
        private CollectLevelLogic collectLogic;
        /// <summary>
        /// Completed runs of the current level; compared with Loops after each completion and
        /// zeroed by NextLevel.
        /// </summary>
        private int elapsed = 0;
        /// <summary>
        /// Budget chosen at the start of WorkRoutine, kept so moves used can be computed as the
        /// budget minus SessionAssistant.MovesCount.
        /// </summary>
        private int currMovesLimit;

        /// <summary>
        /// Plays one move per pass until SessionAssistant.MovesCount reaches zero. It waits after
        /// every move before the next pass reads the field.
        /// </summary>
        IEnumerator WorkRoutine()
        {
            // Replaces the loaded level's move count with the configured budget, e.g. 200 when
            // LevelsLimits has no entry for this level, and sets TimeLeft to 2000.
            LevelLimit limit = LevelsLimits.Find(x => x.levelNum == LevelLoadController.LoadedLevelNum);
            currMovesLimit = limit != null ? limit.movesLimit : 200;
            SessionAssistant.MovesCount = currMovesLimit;
            SessionAssistant.logic.TimeLeft = 2000;

            while (SessionAssistant.MovesCount > 0)
            {
                // Yields one frame per check until IsPlaying is true; MovesCount isn't touched
                // meanwhile.
                if(!SessionAssistant.IsPlaying)
                {
                    yield return 0;
                    continue;
                }

                // Plain swap moves come from SessionAssistant with whatever potencial FindMoves
                // gave them; every step below only adds to it.
                List<SessionAssistant.Move> moves = SessionAssistant.main.FindMoves();
                // Walks backwards so RemoveAt doesn't shift entries not yet checked; every scoring
                // pass reads m.solution without a null test.
                for (int i = moves.Count - 1; i >= 0; i--)
                {
                    if (moves[i] == null || moves[i].solution == null)
                        moves.RemoveAt(i);
                }
                bool hasBombs = FieldAssistant.main.allBombs.Count > 0;
                bool hasRainbows = FieldAssistant.main.allRainbows.Count > 0;

                // The length bonus runs before bomb and rainbow moves are appended, so only plain
                // matches get it: a 5-chip match gains (5 - 3) * BombCost = 6 with the default 3.
                if (moves.Count > 0)
                {
                    foreach (var m in moves)
                    {
                        if (m.solution.count > 3)
                            m.potencial += (m.solution.count - 3) * BombCost;
                    }
                }

                // Bomb and rainbow moves start with potencial equal to the number of slots they
                // would hit.
                if (hasBombs)
                {
                    List<SessionAssistant.Move> bombMoves = FindBombMoves();
                    moves.AddRange(bombMoves);
                }

                if (hasRainbows)
                {
                    List<SessionAssistant.Move> rainbowMoves = FindRainbowMoves();
                    moves.AddRange(rainbowMoves);
                }

                // With no move at all, waits until play resumes and either EventCount rises past
                // its current value or more than 2 seconds pass. It then waits 0.1 s more and
                // retries the pass; if nothing happens, that is about 2.1 s per retry.
                if (moves.Count == 0)
                {
                    Debug.Log("[Bot] : Moves.Count == 0 WAIT Suffle");
                    int eventCount = SessionAssistant.EventCount;
                    float startTime = Time.time;
                    WaitUntil wait_shuffle = new WaitUntil(() => {
                        return SessionAssistant.IsPlaying && (SessionAssistant.EventCount > eventCount || Time.time - startTime > 2f);
                    });
                    yield return wait_shuffle;
                    yield return new WaitForSeconds(0.1f);
                    continue;
                }

                // Each unfinished goal adds to the moves that collect its chip id, capped at the
                // amount still missing; finished goals are skipped.
                foreach (var collect in collectLogic.Collecting)
                {
                    if (collect.collected >= collect.need) continue;
                    CalcMovesPotencialForChipsCollect(moves, collect.id, collect.need - collect.collected, ChipCost);
                }

                // Each remaining pass runs only when the field caches items of its type, so levels
                // without that target skip the scan.
                if (FieldAssistant.main.HasCachedItems(typeof(Photo)))
                    CalcMovesPotencialForPhotoCollect(moves, GrassCost);

                // Juice scoring credits falling chances for unlocked juices and blast hits on
                // locked ones.
                if (FieldAssistant.main.allJuices.Count > 0)
                {
                    CalcMovesPotencialForJuiceCollect(moves, JuiceCost, ChipUnderJuiceUnlockCost);
                    CalcMovesPotencialForUnlockJuices(moves, JuiceUnlockCost);
                }
                
                if (FieldAssistant.main.HasCachedItems(typeof(Block)))
                    CalcMovesPotencialForSimpleBlockDestroy(moves, s => s.GetBlock(), BlockCost);

                if (FieldAssistant.main.HasCachedItems(typeof(Stone)))
                    CalcMovesPotencialForStoneDestroy(moves, StoneCost);

                // When the generic Block pass also runs it has already counted fruitbox and bottle
                // slots at BlockCost, so these passes add only the difference. A fruitbox slot
                // then totals BlockCost + (FruitboxCost - BlockCost) = FruitboxCost; with both at
                // 3 this pass adds 0.
                if (FieldAssistant.main.HasCachedItems(typeof(Fruitbox)))
                    CalcMovesPotencialForSimpleBlockDestroy(moves, s => s.GetBlock() && s.GetBlock() is Fruitbox, FruitboxCost - BlockCost);

                if (FieldAssistant.main.HasCachedItems(typeof(Bottle)))
                    CalcMovesPotencialForSimpleBlockDestroy(moves, s => s.GetBlock() && s.GetBlock() is Bottle, BottleCost - BlockCost);
                
                if (FieldAssistant.main.HasCachedItems(typeof(Shell)))
                    CalcMovesPotencialForIceDestroy(moves, IceCost);

                if (FieldAssistant.main.HasCachedItems(typeof(Lock)))
                    CalcMovesPotencialForLockDestroy(moves, LockCost);

                // Ground and honey score only next to a match or inside a blast: matchCond is
                // always false, so the cleared cells themselves add nothing. The Ground check
                // needs a chip with id 12 whose Ground component still holds jewels.
                if (FieldAssistant.main.HasCachedItems(typeof(Ground)))
                {
                    Predicate<Slot> cond = (s) => s.GetChip() != null && s.GetChip().id == 12 && s.GetChip().GetComponent<Ground>().Jewels > 0;
                    CalcMovesPotencialForBlockDestroy(moves, s => false, cond, cond, JewelCost);
                }

                if (FieldAssistant.main.HasCachedItems(typeof(Honey)))
                {
                    Predicate<Slot> cond = (s) => s.GetHoney() != null;
                    CalcMovesPotencialForBlockDestroy(moves, s => false, cond, cond, HoneyCost);
                }

                if (FieldAssistant.main.HasCachedItems(typeof(Lizard)))
                    CalcMovesPotencialForLizardFalling(moves, LizardFallCost);

                // Picks the first move with the highest potencial; the list isn't empty here
                // because the empty case continued above.
                var bestMove = FindBestMove(moves);
                // A powerup with solution id -1 and identical from and to cells is a standalone
                // bomb from FindBombMoves, so it is fired in place after raising EventCount, the
                // counter the no-move wait watches. Every other move, bomb swaps and rainbow moves
                // included, is played as a swap.
                if (bestMove.powerup && bestMove.solution.id == -1 && bestMove.fromX == bestMove.toX && bestMove.fromY == bestMove.toY)
                {
                    SessionAssistant.EventCount++;
                    FieldAssistant.main.GetSlot(bestMove.fromX, bestMove.fromY).GetChip().ActivatePowerup();
                }
                else
                {
                    // For bomb and rainbow moves the from cell holds the powerup, so SwapTwoItem
                    // gets it as the first chip.
                    var fromSlot = FieldAssistant.main.GetSlot(bestMove.fromX, bestMove.fromY);
                    var toSlot = FieldAssistant.main.GetSlot(bestMove.toX, bestMove.toY);
                    AnimationAssistant.main.SwapTwoItem(fromSlot.GetChip(), toSlot.GetChip());
                }

                // Yields until Utils.WaitFor, given CanIWait and MovesDelay, finishes, before the
                // next pass reads the field.
                yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, MovesDelay));

                // Only a completed level goes further; otherwise the loop runs until MovesCount
                // reaches zero and the coroutine ends with no stats and no restart.
                if (!SessionAssistant.logic.IsComplete)
                    continue;

                // Saves moves used and per-goal progress; e.g. a budget of 200 with 37 left
                // records 163 moves.
                if (LevelStat.HasInstance)
                {
                    LevelStat.LevelProgress progress = new LevelStat.LevelProgress();
                    progress.movesLimit = currMovesLimit;
                    progress.moves = currMovesLimit - SessionAssistant.MovesCount;
                    progress.collectData = new LevelStat.CollectProgress[collectLogic.Collecting.Length];
                    for (int i = 0; i < collectLogic.Collecting.Length; i++)
                    {
                        progress.collectData[i] = new LevelStat.CollectProgress() { id = collectLogic.Collecting[i].id, need = collectLogic.Collecting[i].need, collected = collectLogic.Collecting[i].collected };
                    }
                    LevelStat.Instance.AddDataForLevel(LevelLoadController.LoadedLevelNum, progress);
                    LevelStat.Instance.SaveCurrent();
                }

                // Restart and NextLevel are queued with Invoke by name, so renaming either method
                // silently stops the cycle. The test uses the incremented elapsed: with Loops = 1
                // the first completion gives 1 and restarts, and the second gives 2 and, if
                // AllLevels is set, moves on.
                SessionAssistant.main.EndSession();
                SessionAssistant.FullReset();
                if (++elapsed <= Loops)
                    Invoke("Restart", 0.1f);
                else if (AllLevels)
                    Invoke("NextLevel", 0.1f);
            }
        }

        /// <summary>
        /// Reloads the level, shows the field after 1 s and calls Work after 2 s, which starts a
        /// fresh WorkRoutine with new move and time values.
        /// </summary>
        void Restart()
        {
            LevelLoadController.LoadCurrLevel();
            FieldCamera.Instance.Invoke("ShowField", 1f);
            Invoke("Work", 2f);
        }

        /// <summary>
        /// Loads the following level number and updates the HUD. It then zeroes elapsed so the new
        /// level gets its own Loops replays, and starts Work 2 s later.
        /// </summary>
        void NextLevel()
        {
            LevelLoadController.LoadLevel(LevelLoadController.LoadedLevelNum + 1);
            HUDController.SetLevelNum(LevelLoadController.LoadedLevelNum);
            elapsed = 0;
            Invoke("Work", 2f);
        }

        /// <summary>
        /// Must run before WorkRoutine: it captures SessionAssistant.logic into collectLogic, which
        /// the routine reads for goals and stats, and sets that logic's __debugMode flag.
        /// </summary>
        private void Work()
        {
            WorkingInstance = this;
            collectLogic = SessionAssistant.logic;
            collectLogic.__debugMode = true;
            StartCoroutine(WorkRoutine());
        }

        /// <summary>
        /// Linear scan that keeps the first maximum. A later move replaces best only with strictly
        /// higher potencial, so ties favour plain matches, then bomb moves, then rainbow moves, in
        /// the order they were appended. Indexing moves[0] throws on an empty list.
        /// </summary>
        SessionAssistant.Move FindBestMove(List<SessionAssistant.Move> moves)
        {
            SessionAssistant.Move best = moves[0];
            foreach (var m in moves)
            {
                if (m.potencial > best.potencial)
                    best = m;
            }
            return best;
        }

        /// <summary>
        /// Negative ids and id 8 are never scored here. Id 6 uses the adjacency rule for nuts; any
        /// other id is scored by the chips that are matched, up to need, the count still wanted.
        /// </summary>
        void CalcMovesPotencialForChipsCollect(List<SessionAssistant.Move> moves, int id, int need, int cost = 2)
        {
            if (id < 0 || id == 8)
                return;
            if (id == 6)
                CalcMovesPotencialForNutCollect(moves, need, cost);
            else
                CalcMovesPotencialForBerryCollect(moves, id, need, cost);
            return;
        }

        /// <summary>
        /// Adds val * cost - val, that is val * (cost - 1), where val is the matched or blasted
        /// chips of this id capped at need. With cost 3, need 2 and a 4-chip match, val = 2 and the
        /// move gains 4.
        /// </summary>
        void CalcMovesPotencialForBerryCollect(List<SessionAssistant.Move> moves, int id, int need, int cost = 2)
        {
            int val = 0;
            foreach (var m in moves)
            {
                if (m.powerup)
                {
                    // A bomb (id -1) counts the chips of this id among all its blast slots.
                    if (m.solution.id == -1)
                    {
                        Slot[] slots = ((SessionAssistant.BombSolution)m.solution).slots;
                        int count = 0;
                        foreach (var slot in slots)
                        {
                            if (slot.GetChip() && slot.GetChip().id == id)
                                count++;
                        }
                        val = Mathf.Min(need, count);
                        m.potencial += val * cost - val;
                        continue;
                    }
                    else if (m.solution.id == id)
                    {
                        val = Mathf.Min(need, m.solution.count);
                        m.potencial += val * cost - val;
                        continue;
                    }
                }
                if (m.solution.id == id)
                {
                    val = Mathf.Min(need, m.solution.count);
                    m.potencial += val * cost - val;
                }
            }
        }

        /// <summary>
        /// Scores by neighbours rather than by matched chips. merged gathers the distinct chips of
        /// id 6 lying in or orthogonally beside the cells a move clears, and is cleared for each
        /// move so counts don't carry over.
        /// </summary>
        void CalcMovesPotencialForNutCollect(List<SessionAssistant.Move> moves, int need, int cost = 2)
        {
            List<Chip> merged = new List<Chip>();
            const int type = 6;
            int val = 0;
            
            foreach (var m in moves)
            {
                merged.Clear();
                if (m.powerup)
                {
                    // A powerup whose id is neither -1 nor 6, such as a rainbow aimed at another
                    // id, credits the type-6 chips beside every slot it hits, at full cost per
                    // chip without the -val used for matches.
                    if (m.solution.id != -1 && m.solution.id != type)
                    {
                        var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                        foreach (var s in slts)
                            AddChipsNear(merged, s.x, s.y, type);
                        val = Mathf.Min(need, merged.Count);
                        m.potencial += val * cost;
                        continue;
                    }
                    else if (m.solution.id == type)
                    {
                        val = Mathf.Min(need, m.solution.count);
                        m.potencial += val * cost - val;
                        continue;
                    }
                }
                // Plain matches, and bombs with id -1, which reach here too, scan the pivot cell,
                // its four neighbours and the neighbours of each other cell in both runs. For
                // example, negH = 1 and posH = 1 at x = 4 adds the neighbours of x = 3 and x = 5.
                AddChipIn(merged, m.solution.x, m.solution.y, type);
                AddChipsNear(merged, m.solution.x, m.solution.y, type);
                if (m.solution.h)
                {
                    for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                    {
                        if (i != m.solution.x)
                            AddChipsNear(merged, i, m.solution.y, type);
                    }
                }
                if (m.solution.v)
                {
                    for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                    {
                        if (i != m.solution.y)
                            AddChipsNear(merged, m.solution.x, i, type);
                    }
                }
                val = Mathf.Min(need, merged.Count);
                m.potencial += val * cost;
            }
        }

        /// <summary>
        /// cost weights each falling chance for an unlocked juice; cost2 weights each locked cell
        /// met in its column along the way.
        /// </summary>
        void CalcMovesPotencialForJuiceCollect(List<SessionAssistant.Move> moves, int cost = 1, int cost2 = 1)
        {
            var juices = FieldAssistant.main.allJuices;
            List<Slot> slots = new List<Slot>();
            // Only juices on unlocked slots are gathered here; locked ones are scored by
            // CalcMovesPotencialForUnlockJuices.
            foreach (var j in juices)
            {
                var s = j.GetChip().parentSlot.slot;
                if (s && !FieldAssistant.main.IsSlotLocked(s))
                    slots.Add(s);
            }
            foreach (var m in moves)
            {
                int val = 0, val2 = 0;
                // Counts each blast slot with some unlocked juice in its column at a larger y; a
                // slot counts once however many juices qualify.
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if(slots.Exists(x => x.x == s.x && x.y > s.y))
                           val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    // For each juice, every cleared cell in its column with a smaller y adds to
                    // val, and also to val2 if that cell is locked. One juice can count several
                    // times: a vertical run at y = 5 with negV = posV = 1 and a juice at y = 9
                    // counts for y = 4, y = 6 and the pivot, so val = 3.
                    foreach (var s in slots)
                    {
                        if (m.solution.h)
                        {
                            int min = m.solution.x - m.solution.negH;
                            int max = m.solution.x + m.solution.posH;
                            // Horizontal run cells other than the pivot column; the pivot is
                            // handled once at the end.
                            if (s.x >= min && s.x <= max && (s.x != m.solution.x && s.y > m.solution.y))
                            {
                                val++;
                                var locked = FieldAssistant.main.GetSlot(s.x, m.solution.y);
                                if (locked && FieldAssistant.main.IsSlotLocked(locked))
                                    val2++;
                            }
                        }
                        if (m.solution.v && s.x == m.solution.x)
                        {
                            for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                            {
                                if (i != m.solution.y && s.y > i)
                                {
                                    val++;
                                    var locked = FieldAssistant.main.GetSlot(s.x, i);
                                    if (locked && FieldAssistant.main.IsSlotLocked(locked))
                                        val2++;
                                }
                            }
                        }
                        // Pivot cell, shared by both runs, checked once.
                        if ((s.x == m.solution.x) && (s.y > m.solution.y))
                        {
                            val++;
                            var locked = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y);
                            if (locked && FieldAssistant.main.IsSlotLocked(locked))
                                val2++;
                        }
                    }
                    m.potencial += val * cost + val2 * cost2;
                }
            }
        }

        /// <summary>
        /// Scores only powerup moves, by the number of locked juice slots inside the blast; plain
        /// matches gain nothing here.
        /// </summary>
        void CalcMovesPotencialForUnlockJuices(List<SessionAssistant.Move> moves, int cost = 1)
        {
            var juices = FieldAssistant.main.allJuices;
            List<Slot> slots = new List<Slot>();
            foreach (var j in juices)
            {
                var s = j.GetChip().parentSlot.slot;
                if (s && FieldAssistant.main.IsSlotLocked(s))
                    slots.Add(s);
            }

            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if (slots.Contains(s))
                            val++;
                    }
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Credits moves that clear a cell in a lizard's column at a smaller y than the lizard;
        /// lizards without a parent slot are skipped.
        /// </summary>
        void CalcMovesPotencialForLizardFalling(List<SessionAssistant.Move> moves, int cost = 1)
        {
            var lizards = FieldAssistant.main.GetCachedItems(typeof(Lizard));
            List<Slot> slots = new List<Slot>();
            foreach (Lizard l in lizards)
            {
                if (l.GetChip().parentSlot == null) continue;
                var s = l.GetChip().parentSlot.slot;
                if (s)
                    slots.Add(s);
            }

            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var explSlot in slts)
                    {
                        // Each blast slot counts once if any lizard in its column has a larger y.
                        if (slots.Exists(ls => ls.x == explSlot.x && ls.y > explSlot.y))
                            val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    // For plain matches the pivot cell isn't tested, only the other cells of each
                    // run.
                    if (m.solution.h)
                    {
                        for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                        {
                            if (i != m.solution.x && slots.Exists(ls => ls.x == i && ls.y > m.solution.y))
                                val++;
                        }
                    }
                    if (m.solution.v)
                    {
                        for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                        {
                            if (i != m.solution.y && slots.Exists(ls => ls.x == m.solution.x && ls.y > i))
                                val++;
                        }
                    }
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Counts cleared cells that hold jelly and have a positive entry in the field's photo
        /// grid; unlike the block passes it looks only at cleared cells, not their neighbours.
        /// </summary>
        void CalcMovesPotencialForPhotoCollect(List<SessionAssistant.Move> moves, int cost = 1)
        {
            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if (s.GetJelly() && IsPhotoInSlot(s.x, s.y))
                            val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    var slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y);
                    if (slotM && slotM.GetJelly() && IsPhotoInSlot(slotM.x, slotM.y))
                        val++;
                    if (m.solution.h)
                    {
                        for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                        {
                            if (i != m.solution.x)
                            {
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y);
                                if (slotM && slotM.GetJelly() && IsPhotoInSlot(slotM.x, slotM.y))
                                    val++;
                            }
                        }
                    }
                    if (m.solution.v)
                    {
                        for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                        {
                            if (i != m.solution.y)
                            {
                                slotM = FieldAssistant.main.GetSlot(m.solution.x, i);
                                if (slotM && slotM.GetJelly() && IsPhotoInSlot(slotM.x, slotM.y))
                                    val++;
                            }
                        }
                    }
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Counts slots passing cond among the cleared cells and the cells beside them; cond
        /// defaults to any slot with a block. Slots aren't deduplicated across probes, so in an
        /// L-shaped match one cell can be counted as the y + 1 neighbour of a horizontal cell and
        /// again as the x + 1 neighbour of a vertical one.
        /// </summary>
        void CalcMovesPotencialForSimpleBlockDestroy(List<SessionAssistant.Move> moves, Predicate<Slot> cond = null, int cost = 1)
        {
            if (cond == null)
                cond = x => x.GetBlock();
            
            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if (cond(s))
                            val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    // Tests the pivot cell, then each other horizontal cell together with its y -
                    // 1 and y + 1 neighbours.
                    var slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y);
                    if (slotM && cond(slotM))
                        val++;
                    if (m.solution.h)
                    {
                        for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                        {
                            if (i != m.solution.x)
                            {
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y + 1);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y - 1);
                                if (slotM && cond(slotM))
                                    val++;
                            }
                        }
                    }
                    // The cells just past both ends of the horizontal run are probed even when h
                    // is false; with negH = posH = 0 these are the pivot's x - 1 and x + 1
                    // neighbours.
                    slotM = FieldAssistant.main.GetSlot(m.solution.x - m.solution.negH - 1, m.solution.y);
                    if (slotM && cond(slotM))
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x + m.solution.posH + 1, m.solution.y);
                    if (slotM && cond(slotM))
                        val++;
                                
                    if (m.solution.v)
                    {
                        for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                        {
                            if (i != m.solution.y)
                            {
                                slotM = FieldAssistant.main.GetSlot(m.solution.x, i);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x + 1, i);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x - 1, i);
                                if (slotM && cond(slotM))
                                    val++;
                            }
                        }
                    }
                    // Same end probes for the vertical run.
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y - m.solution.negV - 1);
                    if (slotM && cond(slotM))
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y + m.solution.posV + 1);
                    if (slotM && cond(slotM))
                        val++;
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Plain matches credit only level-1 stones through cond, using the block pass's cell
        /// pattern. Blasts credit every stone whatever its level, so a level-2 stone beside a match
        /// adds 0 but inside a blast adds cost.
        /// </summary>
        void CalcMovesPotencialForStoneDestroy(List<SessionAssistant.Move> moves, int cost = 1)
        {
            Predicate<Slot> cond = (x => x.GetBlock() && x.GetBlock() is Stone && (x.GetBlock() as Stone).level == 1);
            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if (s.GetBlock() && s.GetBlock() is Stone)
                            val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    var slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y);
                    if (slotM && cond(slotM))
                        val++;
                    if (m.solution.h)
                    {
                        for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                        {
                            if (i != m.solution.x)
                            {
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y + 1);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y - 1);
                                if (slotM && cond(slotM))
                                    val++;
                            }
                        }
                    }
                    slotM = FieldAssistant.main.GetSlot(m.solution.x - m.solution.negH - 1, m.solution.y);
                    if (slotM && cond(slotM))
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x + m.solution.posH + 1, m.solution.y);
                    if (slotM && cond(slotM))
                        val++;
                                
                    if (m.solution.v)
                    {
                        for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                        {
                            if (i != m.solution.y)
                            {
                                slotM = FieldAssistant.main.GetSlot(m.solution.x, i);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x + 1, i);
                                if (slotM && cond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x - 1, i);
                                if (slotM && cond(slotM))
                                    val++;
                            }
                        }
                    }
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y - m.solution.negV - 1);
                    if (slotM && cond(slotM))
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y + m.solution.posV + 1);
                    if (slotM && cond(slotM))
                        val++;
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Generic neighbour scorer: matchCond tests the cleared cells, nearMatchCond their side
        /// and end neighbours, and explodeCond the blast slots. With explodeCond null, powerup
        /// moves are scored by the geometric branch using their solution position.
        /// </summary>
        void CalcMovesPotencialForBlockDestroy(List<SessionAssistant.Move> moves, Predicate<Slot> matchCond, Predicate<Slot> nearMatchCond, Predicate<Slot> explodeCond = null, int cost = 1)
        {
            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup && explodeCond != null)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if (explodeCond(s))
                            val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    // Pivot and run cells use matchCond; the y ± 1 and x ± 1 neighbours and the
                    // run-end cells use nearMatchCond.
                    var slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y);
                    if (slotM && matchCond(slotM))
                        val++;
                    if (m.solution.h)
                    {
                        for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                        {
                            if (i != m.solution.x)
                            {
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y);
                                if (slotM && matchCond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y + 1);
                                if (slotM && nearMatchCond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y - 1);
                                if (slotM && nearMatchCond(slotM))
                                    val++;
                            }
                        }
                    }
                    slotM = FieldAssistant.main.GetSlot(m.solution.x - m.solution.negH - 1, m.solution.y);
                    if (slotM && nearMatchCond(slotM))
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x + m.solution.posH + 1, m.solution.y);
                    if (slotM && nearMatchCond(slotM))
                        val++;
                                
                    if (m.solution.v)
                    {
                        for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                        {
                            if (i != m.solution.y)
                            {
                                slotM = FieldAssistant.main.GetSlot(m.solution.x, i);
                                if (slotM && matchCond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x + 1, i);
                                if (slotM && nearMatchCond(slotM))
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x - 1, i);
                                if (slotM && nearMatchCond(slotM))
                                    val++;
                            }
                        }
                    }
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y - m.solution.negV - 1);
                    if (slotM && nearMatchCond(slotM))
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y + m.solution.posV + 1);
                    if (slotM && nearMatchCond(slotM))
                        val++;
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Same cell pattern as the simple block pass, counting cells whose chip has a non-null
        /// shell.
        /// </summary>
        void CalcMovesPotencialForIceDestroy(List<SessionAssistant.Move> moves, int cost = 1)
        {
            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if (s.GetChip() && s.GetChip().shell != null)
                            val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    var slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y);
                    if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                        val++;
                    if (m.solution.h)
                    {
                        for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                        {
                            if (i != m.solution.x)
                            {
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y);
                                if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y + 1);
                                if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y - 1);
                                if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                                    val++;
                            }
                        }
                    }
                    slotM = FieldAssistant.main.GetSlot(m.solution.x - m.solution.negH - 1, m.solution.y);
                    if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x + m.solution.posH + 1, m.solution.y);
                    if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                        val++;
                                
                    if (m.solution.v)
                    {
                        for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                        {
                            if (i != m.solution.y)
                            {
                                slotM = FieldAssistant.main.GetSlot(m.solution.x, i);
                                if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x + 1, i);
                                if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                                    val++;
                                slotM = FieldAssistant.main.GetSlot(m.solution.x - 1, i);
                                if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                                    val++;
                            }
                        }
                    }
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y - m.solution.negV - 1);
                    if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                        val++;
                    slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y + m.solution.posV + 1);
                    if (slotM && slotM.GetChip() && slotM.GetChip().shell != null)
                        val++;
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Counts locked cells among the cleared cells only; it probes neither neighbours nor run
        /// ends.
        /// </summary>
        void CalcMovesPotencialForLockDestroy(List<SessionAssistant.Move> moves, int cost = 1)
        {
            foreach (var m in moves)
            {
                int val = 0;
                if (m.powerup)
                {
                    var slts = ((SessionAssistant.BombSolution)m.solution).slots;
                    foreach (var s in slts)
                    {
                        if (s.GetLock())
                            val++;
                    }
                    m.potencial += val * cost;
                }
                else
                {
                    var slotM = FieldAssistant.main.GetSlot(m.solution.x, m.solution.y);
                    if (slotM && slotM.GetLock())
                        val++;
                    if (m.solution.h)
                    {
                        for (int i = m.solution.x - m.solution.negH; i <= m.solution.x + m.solution.posH; i++)
                        {
                            if (i != m.solution.x)
                            {
                                slotM = FieldAssistant.main.GetSlot(i, m.solution.y);
                                if (slotM && slotM.GetLock())
                                    val++;
                            }
                        }
                    }
                    if (m.solution.v)
                    {
                        for (int i = m.solution.y - m.solution.negV; i <= m.solution.y + m.solution.posV; i++)
                        {
                            if (i != m.solution.y)
                            {
                                slotM = FieldAssistant.main.GetSlot(m.solution.x, i);
                                if (slotM && slotM.GetLock())
                                    val++;
                            }
                        }
                    }
                    m.potencial += val * cost;
                }
            }
        }

        /// <summary>
        /// Builds two kinds of bomb move: tapping a bomb in place, and swapping it with a
        /// neighbour. Both carry a BombSolution with id -1 listing the slots hit and start with
        /// potencial equal to that count. Bombs on locked slots are skipped in both loops.
        /// </summary>
        List<SessionAssistant.Move> FindBombMoves()
        {
            List<SessionAssistant.Move> moves = new List<SessionAssistant.Move>();
            var bombs = FieldAssistant.main.allBombs;
            
            foreach (Bomb b in bombs)
            {
                Slot s = b.GetChip().parentSlot.slot;
                if (FieldAssistant.main.IsSlotLocked(s)) continue;
                List<Slot> expl = FieldAssistant.main.GetSlotsForMap(s.x, s.y, Bomb.explosionMap[b.Radius]);
                // Chain reaction: other bombs inside the blast add their own area. The loop starts
                // from the count before any additions, so appended slots aren't revisited and the
                // chain goes one level deep; Contains keeps duplicates out.
                for (int i = expl.Count - 1; i >= 0; i--)
                {
                    Slot slot = expl[i];
                    if (slot.GetChip() && slot.GetChip().powerup == Chip.PowerupType.Bomb)
                    {
                        Bomb otherb = slot.GetChip().GetComponent<Bomb>();
                        List<Slot> additional = FieldAssistant.main.GetSlotsForMap(slot.x, slot.y, Bomb.explosionMap[otherb.Radius]);
                        foreach (var s1 in additional)
                        {
                            if (!expl.Contains(s1))
                                expl.Add(s1);
                        }
                    }
                }
                
                // From and to are the same cell, which WorkRoutine reads as a tap.
                moves.Add(new SessionAssistant.Move()
                {
                    powerup = true,
                    fromX = s.x, fromY = s.y,
                    toX = s.x, toY = s.y,
                    solution = new SessionAssistant.BombSolution()
                    {
                        id = -1,
                        x = s.x, y = s.y,
                        slots = expl.ToArray(), count = expl.Count
                    },
                    potencial = expl.Count
                });
            }
            
            foreach (Bomb b in bombs)
            {
                Slot s = b.GetChip().parentSlot.slot;
                if (FieldAssistant.main.IsSlotLocked(s)) continue;
                // Only straight sides whose swap CanMakeSwap allows.
                foreach (Side side in Utils.straightSides)
                {
                    Slot other = s[side];
                    if (other != null && FieldAssistant.main.CanMakeSwap(s.x, s.y, other.x, other.y, true))
                    {
                        List<Slot> expl = null;
                        // Two adjacent bombs use BoostManager's combined map centred on the
                        // neighbour; a one-row map holding -1 in both entries is taken as the
                        // whole board, allSlots.
                        if (other.GetChip().powerup == Chip.PowerupType.Bomb)
                        {
                            var maps = BoostManager.GetExplosionMapForBomb(b, other.GetChip().GetComponent<Bomb>());
                            if (maps != null)
                            {
                                if (maps.GetLength(0) == 1 && maps[0,1] == -1 && maps[0, 0] == -1)
                                    expl = FieldAssistant.main.allSlots;
                                else
                                {
                                    expl = FieldAssistant.main.GetSlotsForMap(other.x, other.y, maps);
                                    for (int i = expl.Count - 1; i >= 0; i--)
                                    {
                                        Slot slot = expl[i];
                                        // Chains further bombs in the combined area, except the
                                        // one at s.
                                        if (slot != s && slot.GetChip() && slot.GetChip().powerup == Chip.PowerupType.Bomb)
                                        {
                                            Bomb otherb = slot.GetChip().GetComponent<Bomb>();
                                            List<Slot> additional = FieldAssistant.main.GetSlotsForMap(slot.x, slot.y, Bomb.explosionMap[otherb.Radius]);
                                            foreach (var s1 in additional)
                                            {
                                                if (!expl.Contains(s1))
                                                    expl.Add(s1);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // When the neighbour isn't a bomb or BoostManager returns null, uses the
                        // bomb's own map centred on the neighbour cell, where the bomb ends up
                        // after the swap.
                        if (expl == null)
                        {
                            expl = FieldAssistant.main.GetSlotsForMap(other.x, other.y, Bomb.explosionMap[b.Radius]);
                            for (int i = expl.Count - 1; i >= 0; i--)
                            {
                                Slot slot = expl[i];
                                if (slot.GetChip() && slot.GetChip().powerup == Chip.PowerupType.Bomb)
                                {
                                    Bomb otherb = slot.GetChip().GetComponent<Bomb>();
                                    List<Slot> additional = FieldAssistant.main.GetSlotsForMap(slot.x, slot.y, Bomb.explosionMap[otherb.Radius]);
                                    foreach (var s1 in additional)
                                    {
                                        if (!expl.Contains(s1))
                                            expl.Add(s1);
                                    }
                                }
                            }
                        }
                        moves.Add(new SessionAssistant.Move()
                        {
                            powerup = true,
                            fromX = s.x, fromY = s.y,
                            toX = other.x, toY = other.y,
                            solution = new SessionAssistant.BombSolution()
                            {
                                id = -1,
                                x = other.x, y = other.y,
                                slots = expl.ToArray(), count = expl.Count
                            },
                            potencial = expl.Count
                        });
                    }
                }
            }
            return moves;
        }

        /// <summary>
        /// Creates one move per rainbow and swappable straight neighbour holding a chip, except
        /// chips of chipType Juice. A rainbow beside a rainbow gets id -1 and every slot. Otherwise
        /// the solution lists the slot of every chip sharing the neighbour's id, and potencial
        /// starts at that count.
        /// </summary>
        List<SessionAssistant.Move> FindRainbowMoves()
        {
            var rainbows = FieldAssistant.main.allRainbows;
            List<SessionAssistant.Move> moves = new List<SessionAssistant.Move>();
            foreach (var r in rainbows)
            {
                if (r.GetChip().parentSlot == null) continue;
                Slot s = r.GetChip().parentSlot.slot;
                if (FieldAssistant.main.IsSlotLocked(s)) continue;
                foreach (Side side in Utils.straightSides)
                {
                    if (s[side] != null && s[side].GetChip() && FieldAssistant.main.CanMakeSwap(s.x, s.y, s[side].x, s[side].y, true))
                    {
                        if (s[side].GetChip().chipType == "Juice")
                            continue;
                        List<Slot> expl = new List<Slot>();
                        int id = s[side].GetChip().id;
                        if (s[side].GetChip().powerup == Chip.PowerupType.Rainbow)
                        {
                            id = -1;
                            expl = FieldAssistant.main.allSlots;
                        }
                        else
                        {
                            foreach (var ch in FieldAssistant.main.allChips)
                            {
                                if (ch.id == id && ch.parentSlot != null)
                                    expl.Add(ch.parentSlot.slot);
                            }
                        }
                        moves.Add(new SessionAssistant.Move()
                        {
                            powerup = true,
                            fromX = s.x, fromY = s.y,
                            toX = s[side].x, toY = s[side].y,
                            solution = new SessionAssistant.BombSolution()
                            {
                                id = id,
                                x = s[side].x, y = s[side].y,
                                slots = expl.ToArray(), count = expl.Count
                            },
                            potencial = expl.Count
                        });
                    }
                }
            }
            return moves;
        }

        /// <summary>
        /// Reads the field's photo grid directly with no bounds check; callers pass only
        /// coordinates of slots already obtained from the field.
        /// </summary>
        bool IsPhotoInSlot(int x, int y)
        {
            return FieldAssistant.main.field.photo[x, y] > 0;
        }

        /// <summary>
        /// Adds the distinct chips with the given id found in the four orthogonal neighbours of (x,
        /// y). Missing slots are skipped, and Contains keeps a chip from being added twice across
        /// calls sharing toList.
        /// </summary>
        void AddChipsNear(List<Chip> toList, int x, int y, int id)
        {
            var slot = FieldAssistant.main.GetSlot(x - 1, y);
            var slot2 = FieldAssistant.main.GetSlot(x + 1, y);
            var slot3 = FieldAssistant.main.GetSlot(x, y - 1);
            var slot4 = FieldAssistant.main.GetSlot(x, y + 1);
            if (slot && slot.GetChip() && slot.GetChip().id == id && !toList.Contains(slot.GetChip()))
                toList.Add(slot.GetChip());
            if (slot2 && slot2.GetChip() && slot2.GetChip().id == id && !toList.Contains(slot2.GetChip()))
                toList.Add(slot2.GetChip());
            if (slot3 && slot3.GetChip() && slot3.GetChip().id == id && !toList.Contains(slot3.GetChip()))
                toList.Add(slot3.GetChip());
            if (slot4 && slot4.GetChip() && slot4.GetChip().id == id && !toList.Contains(slot4.GetChip()))
                toList.Add(slot4.GetChip());
        }

        /// <summary>
        /// Adds the chip at (x, y) itself, under the same id and duplicate checks.
        /// </summary>
        void AddChipIn(List<Chip> toList, int x, int y, int id)
        {
            var slot = FieldAssistant.main.GetSlot(x, y);
            if (slot && slot.GetChip() && slot.GetChip().id == id && !toList.Contains(slot.GetChip()))
                toList.Add(slot.GetChip());
        }
    }
}
