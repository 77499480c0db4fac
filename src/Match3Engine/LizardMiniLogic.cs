/*
 * Runs the lizard rule of a level. Lizards are born in holes, climb one slot after each ordinary
 * move, and force a level failure when one has no slot left above it. Initialize reads the birth
 * delay, field limit and total, counts lizards already on the field, and starts MainRoutine only
 * if holes exist. MainRoutine watches SessionAssistant.MovesCount each frame. A drop makes lizards
 * step up and then runs the runaway check; a rise shifts the birth marker. MoveLizardsDown lets
 * outside code push lizards back down and clear the failure.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Match3Engine;

namespace Match3Engine
{
    public class LizardMiniLogic : LevelMiniLogic
    {
        int _bornMoves = 0;
        int _rebornMoves = 0;  // сдвиг после последнего рождения
        int _maxOnField = 0;
        int _total = 0;
        /// <summary>
        /// Counts lizards already placed or created, minus hidden ones. Births stop once it reaches
        /// _total.
        /// </summary>
        int _bornCount = 0;
        int _prevMovesCount = 0;
        /// <summary>
        /// MovesCount at the last birth. A new birth needs MovesCount to fall more than
        /// _rebornMoves below it.
        /// </summary>
        int _lastBornMovesCount;
        int _initMovesCount;
        List<MonoBehaviour> _cachedLizardHoleList;
        List<MonoBehaviour> _cachedLizardList;
        /// <summary>
        /// Seconds that each swap animation takes.
        /// </summary>
        float swapDuration = 0.5f;

        public int NeedCollectCount
        {
            get
            {
                return _total;
            }
        }
        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            // This rule never blocks completion on its own, so _complete is set at once.
            _complete = true;
            // The first lizards come after birth_delay moves, at least one.
            _bornMoves = Mathf.Max(1, fd.lizardSettings.bornMovesCount);
            _rebornMoves = 0;
            _maxOnField = fd.lizardSettings.maxOnField;
            _total = fd.lizardSettings.squidLevelTarget;

            _prevMovesCount = SessionAssistant.MovesCount;
            _cachedLizardList = FieldAssistant.main.ForceCachedItemsList(typeof(Lizard));
            // Lizards already placed count toward the total; for example, a total of 5 with 2
            // placed leaves 3 to be born.
            _bornCount = _cachedLizardList.Count;
            _initMovesCount = SessionAssistant.MovesCount;

            // Without holes no lizard can be born, so the routine is not started.
            if (FieldAssistant.main.HasCachedItems(typeof(LizardHole)))
            {
                _cachedLizardHoleList = FieldAssistant.main.GetCachedItems(typeof(LizardHole));
                StartCoroutine(MainRoutine());
            }
        }

        /// <summary>
        /// A hidden lizard lowers _bornCount, which lets a later birth take its place while the
        /// count stays below _total.
        /// </summary>
        public void HideLizard(Lizard lizard)
        {
            if (lizard)
            {
                _bornCount--;
            }
        }

        public override void ResetAll()
        {
            base.ResetAll();
            _rebornMoves = 0;
            _maxOnField = 0;
            _total = 0;
            _bornCount = 0;
            _prevMovesCount = 0;
        }

        protected override IEnumerator MainRoutine()
        {
            if (_cachedLizardHoleList == null)
                yield break;

            // MovesCount falls as moves are spent, so this waits until _bornMoves moves have been
            // used. For example, 20 at start with a delay of 3 waits until MovesCount is 17.
            while (_initMovesCount - SessionAssistant.MovesCount < _bornMoves)
            {
                yield return 0;
            }

            // Births are capped by the free room on the field and by what is left of the total.
            // For example, max 3 with 1 present and 4 left gives 2.
            int startLizards = Mathf.Min(_maxOnField - _cachedLizardList.Count, _total - _bornCount);
            if (startLizards > 0)
                AddLizardOnField(startLizards);

            WaitForSeconds wait_300 = new WaitForSeconds(0.3f);
            Utils.WaitWhile wait_canWait100 = new Utils.WaitWhile(SessionAssistant.main.CanIWait, 0.1f);
            WaitWhile waitWhileLizardsMoving = new WaitWhile(() => HasMovingLizards());

            while (true)
            {
                // While the fail window is open, the routine idles until MoveLizardsDown clears
                // _failed.
                if (_failed)
                {
                    yield return 0;
                    continue;
                }

                // With no moves left, nothing moves and nothing is born.
                if (SessionAssistant.MovesCount <= 0)
                {
                    yield return 0;
                    continue;
                }

                if (SessionAssistant.MovesCount > _prevMovesCount)
                {
                    // сдвинули ящерицёв
                    int diff = _lastBornMovesCount - _prevMovesCount;
                    // Shifting _lastBornMovesCount by the same amount as MovesCount keeps the gap
                    // since the last birth. For example, prev 10, last birth 12 and now 15 gives
                    // last birth 17.
                    _prevMovesCount = SessionAssistant.MovesCount;
                    _lastBornMovesCount = _prevMovesCount + diff;
                }
                else if (SessionAssistant.MovesCount < _prevMovesCount)
                {
                    // сдвинули обычные предметы
                    _prevMovesCount = SessionAssistant.MovesCount;
                    // Waits a fixed pause and then until the session reports it can wait, so the
                    // player's move settles before the lizards climb.
                    yield return wait_300;

                    yield return wait_canWait100;

                    // These counters stay raised while the climb is launched and are lowered once
                    // every swap coroutine has started. Each swap raises animate again for its own
                    // run.
                    SessionAssistant.main.animate++;
                    SessionAssistant.main.matching++;

                    // Waits while any lizard is still moving, detached from a slot, or being
                    // destroyed, because such a lizard would give a wrong current slot.
                    yield return waitWhileLizardsMoving;

                    foreach (Lizard l in _cachedLizardList)
                    {
                        if (l.GetChip().destroing)
                            continue;
                        Slot currSlot = l.GetChip().parentSlot.slot;
                        Slot topSlot = currSlot.topSlot;
                        // A slot already in a swap is skipped, so a lizard is not moved twice at
                        // once.
                        if (currSlot.waitChip)
                            continue;

                        // The slot above must exist, must not be mid-swap, and must not be locked.
                        if (topSlot && !topSlot.waitChip && !FieldAssistant.main.IsSlotLocked(topSlot))
                        {
                            Chip topChip = topSlot.GetChip();
                            // A real chip above trades places with the lizard unless that chip is
                            // another lizard. A missing, destroyed or Empty-type chip lets the
                            // lizard move up alone.
                            if (topChip && !topChip.destroing && topChip.chipType != "Empty")
                            {
                                if (topChip.GetComponent<Lizard>() == null)
                                    StartCoroutine(SwapTwoItems(l, topChip));
                            }
                            else
                            {
                                StartCoroutine(SwapOneItem(l, topSlot));
                            }
                        }
                    }

                    SessionAssistant.main.matching--;
                    SessionAssistant.main.animate--;

                    // проверяем не убежали ли все нафиг к херу
                    if (HasCanRunAwayLizards())
                    {
                        // проверим может просто анимация лишняя, подождём и проверим еще раз
                        WaitWhile wait = new WaitWhile(() => !SessionAssistant.main.CanIWait());
                        // Waits until CanIWait reports true before the second check, so a lizard
                        // still in its animation is not counted as gone.
                        yield return wait;
                        if (HasCanRunAwayLizards())
                            ForceFailLevel();
                    }
                }

                // A birth needs room under _maxOnField, births left under _total, and more than
                // _rebornMoves moves spent since the last birth. With _rebornMoves at 0, one move
                // is enough.
                if (_bornCount < _total && _cachedLizardList.Count < _maxOnField && _lastBornMovesCount - SessionAssistant.MovesCount > _rebornMoves)
                {
                    int needLizards = Mathf.Min(_maxOnField - _cachedLizardList.Count, _total - _bornCount);
                    AddLizardOnField(needLizards);
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Returns true when any living lizard has no slot above it in its column up to
        /// fieldHeight. For example, with fieldHeight 9, a lizard at y 9 with no slot at y 10 gives
        /// true, while a gap at y+1 with a slot at y+3 gives false.
        /// </summary>
        bool HasCanRunAwayLizards()
        {
            foreach (Lizard l in _cachedLizardList)
            {
                if (l.GetChip().destroing)
                    continue;
                Slot currSlot = l.GetChip().parentSlot.slot;
                Slot topSlot = FieldAssistant.main.GetSlot(currSlot.x, currSlot.y + 1);
                if (!topSlot)
                {
                    // Gaps in the column are allowed, because any slot higher up still blocks the
                    // run.
                    if (currSlot.y + 2 <= FieldAssistant.fieldHeight)
                    {
                        bool hasTopBlockSlot = false;
                        for (int y = currSlot.y + 2; y <= FieldAssistant.fieldHeight; ++y)
                        {
                            if (FieldAssistant.main.GetSlot(currSlot.x, y))
                            {
                                hasTopBlockSlot = true;
                                break;
                            }
                        }
                        if (!hasTopBlockSlot)
                            return true;
                    }
                    else
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The _failed guard opens the window only once per failure, and MainRoutine idles in the
        /// meantime.
        /// </summary>
        void ForceFailLevel()
        {
            if (_failed)
                return;

            _failed = true;

            StartCoroutine(ForceFailLevelRoutine());
        }

        IEnumerator ForceFailLevelRoutine()
        {
            // Pauses the session, then after half a second opens the run-away window with the
            // current collecting data.
            SessionAssistant.main.PauseSession();
            yield return new WaitForSeconds(0.5f);
            UILizardRunAwayWindow window = UIMainController.Instance.GetWindow<UILizardRunAwayWindow>("LizardRunAway");
            window.SetData(SessionAssistant.logic.Collecting);
            window.OpenWindow();
        }

        /// <summary>
        /// Clears the failure and moves each living lizard down by up to steps slots. The target is
        /// the lowest slot in that range that exists, can take a replaced chip, and holds no
        /// protected collect id. For example, steps 3 with y-2 missing and y-3 allowed picks y-3.
        /// </summary>
        public void MoveLizardsDown(int steps)
        {
            _failed = false;
            List<int> list = SessionAssistant.logic.GetNeedCollectList(true);
            foreach (Lizard l in _cachedLizardList)
            {
                if (l.GetChip().destroing)
                    continue;
                Slot currSlot = l.GetChip().parentSlot.slot;
                Slot targetSlot = null;
                for (int h = 1; h <= steps; h++)
                {
                    Slot newSlot = FieldAssistant.main.GetSlot(currSlot.x, currSlot.y - h);
                    if (newSlot)
                    {
                        if(FieldAssistant.main.CanReplaceChip(newSlot, true, false))
                        {
                            if (!list.Contains(newSlot.GetChip().id))
                                targetSlot = newSlot;
                        }
                    }
                }
                if (targetSlot)
                    StartCoroutine(SwapOneItem(l, targetSlot, true));
            }
        }

        /// <summary>
        /// A lizard counts as moving if its chip is moving, has no parent slot, or is being
        /// destroyed.
        /// </summary>
        bool HasMovingLizards()
        {
            foreach (Lizard l in _cachedLizardList)
            {
                if (l.GetChip().move || l.GetChip().parentSlot == null || l.GetChip().destroing)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Can create fewer than count lizards when too few holes qualify. Each visit takes a
        /// random entry out of a copy of the list, so every hole is tried at most once per pass, in
        /// random order.
        /// </summary>
        void AddLizardOnField(int count)
        {
            List<MonoBehaviour> holdHolder = FieldAssistant.main.GetCachedItems(typeof(LizardHole));
            List<MonoBehaviour> holeHolder = new List<MonoBehaviour>(holdHolder);
            // Holes whose chip is locked for replacement or carries one of these collect ids are
            // skipped, so those chips are not hidden by a new lizard.
            List<int> protectedList = SessionAssistant.logic.GetNeedCollectList(true);
            List<LizardHole> selectedHoles = new List<LizardHole>();

            // сначала выбираем обычные лунки
            for (int n = holeHolder.Count - 1; n >= 0; --n)
            {
                int index = UnityEngine.Random.Range(0, holeHolder.Count);
                LizardHole h = holeHolder[index] as LizardHole;
                holeHolder.RemoveAt(index);
                if (h.plus)
                    continue; // обычные не подходят
                if (h.GetChip())
                {
                    if (h.GetChip().lockReplace)
                        continue;
                    if (protectedList.Contains(h.GetChip().id))
                        continue;
                }

                selectedHoles.Add(h);
                if (selectedHoles.Count >= count)
                    break;
            }

            // Plus holes are used only to make up a shortfall. For example, count 2 with one
            // ordinary hole free takes one plus hole.
            if (selectedHoles.Count < count)
            {
                // ящериц добавлять не куда, выбираем плюсовые лунки
                holeHolder.Clear();
                holeHolder.AddRange(holdHolder);
                for (int n = holeHolder.Count - 1; n >= 0; --n)
                {
                    int index = UnityEngine.Random.Range(0, holeHolder.Count);
                    LizardHole h = holeHolder[index] as LizardHole;
                    holeHolder.RemoveAt(index);
                    if (!h.plus)
                        continue; // плюсовые не подходят
                    if (h.GetChip())
                    {
                        if (h.GetChip().lockReplace)
                            continue;
                        if (protectedList.Contains(h.GetChip().id))
                            continue;
                    }

                    selectedHoles.Add(h);
                    if (selectedHoles.Count >= count)
                        break;
                }
            }

            // добавляем ящериц
            for (int i = 0; i < selectedHoles.Count; i++)
            {
                // A hole colour of -1 gives a random berry. A non-negative firstColor overrides
                // both once and is then reset to -1, so later births in that hole follow the
                // normal rule.
                int berryID = (selectedHoles[i].color == -1) ? ChipSet.GetRandomBerryId() : selectedHoles[i].color;
                Slot holeSlot = selectedHoles[i].slot;
                if (selectedHoles[i].firstColor >= 0)
                {
                    berryID = selectedHoles[i].firstColor;
                    selectedHoles[i].firstColor = -1;
                }
                if (holeSlot.GetChip())
                {
                    holeSlot.GetChip().HideChip();
                }
                FieldAssistant.main.GetNewLizard(holeSlot.x, holeSlot.y, holeSlot.transform.position, berryID);
                // Each birth records the current MovesCount, which restarts the gap checked in
                // MainRoutine.
                _lastBornMovesCount = SessionAssistant.MovesCount;
                _bornCount++;
            }
        }

        /// <summary>
        /// Trades the lizard's chip with chip b. Both slots are marked waitChip during the
        /// animation, so MainRoutine skips them. The loop stops early if both chips are destroyed.
        /// Surviving chips are snapped to the swapped positions and given new movement ids before
        /// SetChip reassigns the slots.
        /// </summary>
        IEnumerator SwapTwoItems(Lizard l, Chip b)
        {
            Chip a = l.GetChip();
            if (!a || !b)
                yield break;
            if (a.parentSlot.slot.locked || b.parentSlot.slot.locked)
                yield break;

            SessionAssistant.main.animate++;

            SlotForChip slotA = a.parentSlot;
            SlotForChip slotB = b.parentSlot;

            if (!slotA || !slotB)
                yield break;

            Vector3 posA = slotA.transform.position;
            Vector3 posB = slotB.transform.position;

            slotA.slot.waitChip = true;
            slotB.slot.waitChip = true;

            l.PlayAnim();

            float progress = 0;
            while (progress < swapDuration)
            {
                if (a != null && !a.destroing)
                    a.transform.position = Vector3.Lerp(posA, posB, (progress / swapDuration));
                if (b != null && !b.destroing)
                    b.transform.position = Vector3.Lerp(posB, posA, (progress / swapDuration));

                if ((a == null || a.destroing) && (b == null || b.destroing))
                    break; // оба уничтожены, можно завершать

                progress += Time.deltaTime;
                yield return 0;
            }

            if (a != null && !a.destroing)
            {
                a.transform.position = posB;
                a.movementID = SessionAssistant.main.GetMovementID();
            }
            if (b != null && !b.destroing)
            {
                b.transform.position = posA;
                b.movementID = SessionAssistant.main.GetMovementID();
            }

            slotA.slot.waitChip = false;
            slotB.slot.waitChip = false;

            if (!a.destroing)
                slotB.SetChip(a);
            if (!b.destroing)
                slotA.SetChip(b);

            if (l != null)
                l.StopAnim();

            SessionAssistant.main.animate--;
            SessionAssistant.EventCount++;
        }

        /// <summary>
        /// Moves the lizard's chip alone into slot sb. sb is marked waitChip from the start, so no
        /// other swap targets it during the animation.
        /// </summary>
        IEnumerator SwapOneItem(Lizard l, Slot sb, bool hideChip = false)
        {
            Chip a = l.GetChip();
            if (!a || !sb)
                yield break;
            if (a.parentSlot.slot.locked || FieldAssistant.main.IsSlotLocked(sb))
                yield break;

            sb.waitChip = true;

            SessionAssistant.main.animate++;

            SlotForChip slotA = a.parentSlot;
            SlotForChip slotB = sb.GetComponent<SlotForChip>();

            Vector3 posA = slotA.transform.position;
            Vector3 posB = sb.transform.position;

            l.PlayAnim();

            float progress = 0;
            while (progress < swapDuration)
            {
                if (a == null || a.destroing)
                    break; // уничтожен коскем, завершаем

                a.transform.position = Vector3.Lerp(posA, posB, (progress / swapDuration));

                progress += Time.deltaTime;
                yield return 0;
            }

            if (a != null && !a.destroing)
            {
                a.transform.position = posB;
                a.movementID = SessionAssistant.main.GetMovementID();
            }

            sb.waitChip = false;

            if (hideChip)
            {
                if (slotB.GetChip())
                    slotB.GetChip().HideChip();
            }

            if (!a.destroing)
                slotB.SetChip(a);

            if (l != null)
                l.StopAnim();

            SessionAssistant.main.animate--;
            SessionAssistant.EventCount++;
        }
    }
}
