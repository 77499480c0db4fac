/*
 * Runs one match-3 level as a Unity component. Initialize reads the level balance and picks a
 * moves-limited or time-limited session. It then attaches a finish handler and one mini logic per
 * level feature, and starts MainRoutine or TimerRoutine. Those routines wait for the first move
 * and count the limit down. When the limit runs out without completion they lock input and start
 * the failure path. CheckComplete starts FinishLevelRoutine, which turns leftover moves or time
 * into powerups, detonates them and reports the result through the finish handler. Meanwhile bomb
 * explosions fill an energy bar, and a full bar drops a rainbow chip onto the field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Core;
using Match3Engine;

namespace Match3Engine
{
    /// <summary>
    /// Most members rely on state that Initialize creates: _finishHandler, _miniLogics and
    /// AnalyticsCollector are all set up there.
    /// </summary>
    public class LevelLogic : MonoBehaviour
    {
        /// <summary>
        /// Read by Initialize to choose SequenceLevelFinishHandler over LevelFinishHandler, and by
        /// the start and finish paths to notify DailyChallenges, so it must be set before
        /// Initialize runs.
        /// </summary>
        public bool SequenceMode = false;

        /// <summary>
        /// Raised by CollectEnergy with the unboosted energy amount, but only before completion,
        /// only for non-rainbow chips and only while the energy bar is enabled
        /// (_maxEnergyForRainbow above zero).
        /// </summary>
        public event UnityEngine.Events.UnityAction<int> OnCollectEnergy;
        /// <summary>
        /// Invoked once by ProcessFirstMove and then cleared to null, so each handler runs at most
        /// once. Handlers added after the first move are never invoked by this class.
        /// </summary>
        public event UnityEngine.Events.UnityAction OnFirstMoveMaked;

        /// <summary>
        /// A plain delegate rather than an event: Collect forwards to it and reports false when
        /// nothing is assigned.
        /// </summary>
        public Func<CollectItemData, bool> OnCollectItem;

        /// <summary>
        /// Raised by ApplyGoods with the amount of moves or seconds just added.
        /// </summary>
        public event UnityEngine.Events.UnityAction<int> OnMovesAdd;
        public event UnityEngine.Events.UnityAction<float> OnTimeAdd;

        /// <summary>
        /// When set, SpentEnergyRoutine only drops the rainbow onto a slot next to a slot matching
        /// this predicate, replacing the default lock-list and swap checks.
        /// </summary>
        public Predicate<Slot> SpentEnergyExternalPredicate;

        public int CurrLevelId { get; private set; }

        protected int _score;
        /// <summary>
        /// Current energy bar fill, from 0 up to _maxEnergyForRainbow. CollectEnergyFromBombs
        /// resets it to 0 when it reaches the maximum.
        /// </summary>
        protected int _energy;
        /// <summary>
        /// Remaining limits. In timer sessions MovesCount is set to int.MaxValue so only the time
        /// limit matters.
        /// </summary>
        protected float _timeLeft;
        protected int _movesCount;
        /// <summary>
        /// Incremented each time MainRoutine or TimerRoutine runs out of limit while the level is
        /// not complete.
        /// </summary>
        protected int _failsCount;
        protected bool _playing = true;
        /// <summary>
        /// Not assigned in this class. They are read through the virtual IsComplete and IsFailed
        /// properties.
        /// </summary>
        protected bool _complete;
        protected bool _failed;
        /// <summary>
        /// Set by FinishLevelRoutine or ForceFinishLevel, which return early when it is already
        /// true, so finishing happens once.
        /// </summary>
        protected bool _finished;
        /// <summary>
        /// True when the level has a time limit and no move limit.
        /// </summary>
        protected bool _timerSession = false;
        /// <summary>
        /// Acts as a flag shared by SpentEnergyRoutine instances and CollectEnergyFromBombs, so
        /// only one rainbow spawn runs at a time and energy is not added while one is in progress.
        /// </summary>
        protected bool _spendingEnergy = false;
        /// <summary>
        /// Coins shown in collect-panel slot 14. It is reset to the level reward at finish and then
        /// grows by one per flying coin.
        /// </summary>
        protected int _collectedCoinsCount = 0;
        /// <summary>
        /// Energy needed for a rainbow; zero hides the energy bar and disables energy collection.
        /// </summary>
        protected int _maxEnergyForRainbow = 10;
        /// <summary>
        /// Base coin reward; a zero value from the balance is replaced by 10 in Initialize.
        /// </summary>
        protected int _rewardForLevelComplete = 50;

        /// <summary>
        /// Handles kept so SoftRestart and the finish routines can stop whichever countdown is
        /// running.
        /// </summary>
        protected Coroutine _mainRoutineRef;
        protected Coroutine _timerRoutineRef;

        /// <summary>
        /// Mini logic components added in InitMiniLogics and destroyed in OnDestroy.
        /// </summary>
        protected List<LevelMiniLogic> _miniLogics;

        /// <summary>
        /// Chip ids that random powerup and rainbow placement must not replace.
        /// </summary>
        protected List<int> _lockReplaceIds = new List<int>();

        /// <summary>
        /// Decides what finishing or failing means: whether a start is recorded, whether a reward
        /// is given and whether energy is spent after the finish.
        /// </summary>
        protected LevelFinishHandler _finishHandler;

        //================================================
        public virtual int Score
        {
            get { return _score; }
        }

        public virtual float TimeLeft
        {
            get { return _timeLeft; }
            // Assigning through the property also updates the HUD. Writes to _timeLeft directly,
            // as in Initialize and TimerRoutine's failure path, leave the display unchanged.
            set
            {
                _timeLeft = value;
                HUDController.SetTimeLeft(_timeLeft);
            }
        }

        public virtual int MovesCount
        {
            get { return _movesCount; }
            // Same pattern as TimeLeft: every assignment through the property refreshes the HUD
            // counter.
            set
            {
                _movesCount = value;
                HUDController.SetMovesCount(_movesCount);
            }
        }

        public int FailsCount
        {
            get { return _failsCount; }
        }

        public virtual bool IsPlaying
        {
            get { return _playing; }
        }

        public virtual bool IsComplete
        {
            get { return _complete; }
        }

        public virtual bool IsFailed
        {
            get { return _failed; }
        }

        public virtual bool IsFinished
        {
            get { return _finished; }
        }

        /// <summary>
        /// Set by ProcessFirstMove; the countdown routines wait on it before counting.
        /// </summary>
        public bool IsFirstMoveMaked { get; private set; }

        public bool IsTimerSession
        {
            get { return _timerSession; }
        }

        /// <summary>
        /// Created at the end of Initialize and used by ProcessFirstMove, booster handlers and both
        /// finish routines.
        /// </summary>
        public Match3LevelAnalyticsCollector AnalyticsCollector { get; private set; }

        /// <summary>
        /// Sets limits from LevelLoadController.currLevelBalance or from defaults. It then chooses
        /// the session type, creates the finish handler and mini logics, pushes the limits to the
        /// HUD and starts the matching countdown coroutine.
        /// </summary>
        public virtual void Initialize(int levelNum, Match3Level.FieldData fd)
        {
            CurrLevelId = levelNum;

            if (LevelLoadController.currLevelBalance != null)
            {
                _movesCount = LevelLoadController.currLevelBalance.steps;
                _timeLeft = LevelLoadController.currLevelBalance.time;
                _maxEnergyForRainbow = LevelLoadController.currLevelBalance.capacity;
                _rewardForLevelComplete = LevelLoadController.currLevelBalance.coins;
            }
            else
            {
                _movesCount = 0;
                _timeLeft = 0;
                _maxEnergyForRainbow = 10;
                _rewardForLevelComplete = 50;
            }

            // For example, a balance with coins 0 gives a reward of 10.
            if (_rewardForLevelComplete == 0)
                _rewardForLevelComplete = 10;

            _playing = true;
            // For example, steps 0 and time 60 gives a timer session, while steps 20 and time 60
            // gives a moves session in which the time value is ignored.
            _timerSession = _timeLeft > 0f && _movesCount <= 0;

            _miniLogics = new List<LevelMiniLogic>();

            // AddComponent means the handler lives on the same GameObject as this logic.
            if (SequenceMode)
                _finishHandler = gameObject.AddComponent<SequenceLevelFinishHandler>();
            else
                _finishHandler = gameObject.AddComponent<LevelFinishHandler>();

            // The handler needs this back-reference before any finish or fail path can run.
            _finishHandler.Logic = this;

            InitMiniLogics(fd);

            // Only reached when both limits are zero, in which case _timerSession is already
            // false, so the level becomes a 50-move session.
            if (_movesCount <= 0 && _timeLeft <= 0f)
            {
                _movesCount = 50;
                Debug.Log("<color=red>Incorrect level limits! set to default moves 50</color>");
            }

            if (_timerSession)
            {
                TimeLeft = _timeLeft;
                // Setting both to int.MaxValue makes the move limit unreachable. TimerRoutine's
                // first-move check compares against the same value, so only a change to
                // _movesCount marks the first move.
                MovesCount = _startMovesCount = int.MaxValue;
                _timerRoutineRef = StartCoroutine(TimerRoutine());
            }
            else
            {
                // _startMovesCount records the starting limit so MainRoutine can treat the first
                // drop in _movesCount as the first move.
                MovesCount = _startMovesCount = _movesCount;
                // The coroutine runs up to its first yield right away. Its first check finds the
                // moves unchanged and yields, so it does not touch AnalyticsCollector before it is
                // created below.
                _mainRoutineRef = StartCoroutine(MainRoutine());
            }

            // Subscribed to a static event; OnDestroy removes it.
            ControlAssistant.OnSelectSlot += ApplyBoost;
            AnalyticsCollector = new Match3LevelAnalyticsCollector(this);
            HUDController.SetTimeLimitMode(_timerSession);
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public IEnumerable<LevelMiniLogic> GetMiniLogics()
        {
            return _miniLogics;
        }

        /// <summary>
        /// A slot qualifies for a random bomb when its chip can be replaced, its id is not locked
        /// and no neighbouring slot holds a Rainbow powerup chip.
        /// </summary>
        private bool RandomSlotForBombCondition(Slot s)
        {
            return FieldAssistant.main.CanReplaceChip(s, true, false)
                && !_lockReplaceIds.Contains(s.GetChip().id)
                && !FieldAssistant.main.IsAnyNearSlot(s, x => x.GetChip() && x.GetChip().powerup == Chip.PowerupType.Rainbow);
        }

        /// <summary>
        /// A slot qualifies for a random rainbow when its chip can be replaced, a rainbow there
        /// could be swapped and its id is not locked.
        /// </summary>
        private bool RandomSlotForRainbowCondition(Slot s)
        {
            return FieldAssistant.main.CanReplaceChip(s, true, true)
                && FieldAssistant.main.IsRainbowCanSwap(s)
                && !_lockReplaceIds.Contains(s.GetChip().id);
        }

        /// <summary>
        /// Added disabled in AddBoostersOnField and destroyed in OnDestroy.
        /// </summary>
        private BoosterSwap _boosterSwap;

        /// <summary>
        /// Does nothing without a GameController instance. Each pre-level booster that is selected
        /// and owned is deselected, and its powerups are placed on the field at once. UseBooster
        /// and the achievement tracking are deferred to OnFirstMoveMaked, so they are not called
        /// unless the player makes a move.
        /// </summary>
        public void AddBoostersOnField()
        {
            if (GameController.HasInstance)
            {
                // The secondary HUD layout is used only when both Swap and Hammer are unlocked.
                HUDController.secondary = !GameController.Instance.IsBoosterLocked(BoosterType.Swap) && !GameController.Instance.IsBoosterLocked(BoosterType.Hammer);
                if (!GameController.Instance.IsBoosterLocked(BoosterType.Hammer))
                {
                    HUDController.ShowBoosterPanel();
                }
                else
                {
                    HUDController.HideBoosterPanel();
                }
                if (!GameController.Instance.IsBoosterLocked(BoosterType.Swap))
                {
                    _boosterSwap = gameObject.AddComponent<BoosterSwap>();
                    _boosterSwap.enabled = false;
                }
                // A capacity of zero hides the energy bar, matching the checks in CollectEnergy.
                HUDController.hiddenEnergyBar = _maxEnergyForRainbow == 0;
                if (HUDController.hiddenEnergyBar)
                    HUDController.HideEnergyBar();

                if (GameController.Instance.GetBoosterCount(BoosterType.TwoBombs) > 0 && GameController.Instance.IsBoosterSelected(BoosterType.TwoBombs))
                {
                    GameController.Instance.DeselectBooster(BoosterType.TwoBombs);

                    // Powerup code 1 is the same code ApplyGoods places for each bomb in a bundle.
                    FieldAssistant.main.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);

                    OnFirstMoveMaked += delegate ()
                    {
                        Achievements.Instance.TrackUseBooster(BoosterType.TwoBombs);
                        if (GameController.Instance.UseBooster(BoosterType.TwoBombs))
                        {
                            AnalyticsCollector.OnUseBooster(BoosterType.TwoBombs);

                        }
                    };
                }

                if (GameController.Instance.GetBoosterCount(BoosterType.Lightning) > 0 && GameController.Instance.IsBoosterSelected(BoosterType.Lightning))
                {
                    GameController.Instance.DeselectBooster(BoosterType.Lightning);

                    // Lightning places a rainbow chip plus one code-1 powerup.
                    FieldAssistant.main.ReplaceRandomChipToRainbow(RandomSlotForRainbowCondition);
                    FieldAssistant.main.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);

                    OnFirstMoveMaked += delegate ()
                    {
                        Achievements.Instance.TrackUseBooster(BoosterType.Lightning);
                        if (GameController.Instance.UseBooster(BoosterType.Lightning))
                        {
                            AnalyticsCollector.OnUseBooster(BoosterType.Lightning);
                        }
                    };
                }

                if (GameController.Instance.GetBoosterCount(BoosterType.DynamiteAndLightning) > 0 && GameController.Instance.IsBoosterSelected(BoosterType.DynamiteAndLightning))
                {
                    GameController.Instance.DeselectBooster(BoosterType.DynamiteAndLightning);

                    // Places a code-2 and a code-1 powerup, the codes ApplyGoods uses for dynamite
                    // and bombs. The achievement is tracked as Dynamite while the consumed booster
                    // is DynamiteAndLightning.
                    FieldAssistant.main.ReplaceRandomChipToPowerup(2, RandomSlotForBombCondition);
                    FieldAssistant.main.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);

                    OnFirstMoveMaked += delegate ()
                    {
                        Achievements.Instance.TrackUseBooster(BoosterType.Dynamite);
                        if (GameController.Instance.UseBooster(BoosterType.DynamiteAndLightning))
                        {
                            AnalyticsCollector.OnUseBooster(BoosterType.DynamiteAndLightning);
                        }
                    };
                }

                if (GameController.Instance.GetBoosterCount(BoosterType.MegaBomb) > 0 && GameController.Instance.IsBoosterSelected(BoosterType.MegaBomb))
                {
                    GameController.Instance.DeselectBooster(BoosterType.MegaBomb);

                    // Code 4 matches the MegaBomb code in ApplyGoods.
                    FieldAssistant.main.ReplaceRandomChipToPowerup(4, RandomSlotForBombCondition);

                    OnFirstMoveMaked += delegate ()
                    {
                        Achievements.Instance.TrackUseBooster(BoosterType.MegaBomb);
                        if (GameController.Instance.UseBooster(BoosterType.MegaBomb))
                        {
                            AnalyticsCollector.OnUseBooster(BoosterType.MegaBomb);
                        }
                    };
                }

                if (GameController.Instance.GetBoosterCount(BoosterType.DepthBomb) > 0 && GameController.Instance.IsBoosterSelected(BoosterType.DepthBomb))
                {
                    GameController.Instance.DeselectBooster(BoosterType.DepthBomb);

                    // Code 5 matches the DepthBomb code in ApplyGoods.
                    FieldAssistant.main.ReplaceRandomChipToPowerup(5, RandomSlotForBombCondition);

                    OnFirstMoveMaked += delegate ()
                    {
                        Achievements.Instance.TrackUseBooster(BoosterType.DepthBomb);
                        if (GameController.Instance.UseBooster(BoosterType.DepthBomb))
                        {
                            AnalyticsCollector.OnUseBooster(BoosterType.DepthBomb);
                        }
                    };
                }

            }
        }

        /// <summary>
        /// Adds one mini logic component for each feature present in the field data. The add order
        /// sets the list order, which is also the order IsAllMiniLogicsComplete checks them in.
        /// </summary>
        private void InitMiniLogics(Match3Level.FieldData fd)
        {
            // Honey is detected by scanning cells rather than by a dedicated field-data entry.
            if (HasCoral(fd))
            {
                HoneyMiniLogic mini = gameObject.AddComponent<HoneyMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            if (fd.jam != null)
            {
                JuiceMiniLogic mini = gameObject.AddComponent<JuiceMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            if (fd.nuts != null)
            {
                NutsMiniLogic mini = gameObject.AddComponent<NutsMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            if (fd.starGoal1 != null)
            {
                BerryWithStarMiniLogic mini = gameObject.AddComponent<BerryWithStarMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            // A photo fragment with an empty or null photoId gets no mini logic.
            if (fd.photoFragment != null && !string.IsNullOrEmpty(fd.photoFragment.photoId))
            {
                PhotoMiniLogic mini = gameObject.AddComponent<PhotoMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            if (fd.lizardSettings != null)
            {
                LizardMiniLogic mini = gameObject.AddComponent<LizardMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            if (fd.cornSettings != null)
            {
                BombcornMiniLogic mini = gameObject.AddComponent<BombcornMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            if (fd.rollerSettings != null)
            {
                RollersMiniLogic mini = gameObject.AddComponent<RollersMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }

            if (fd.colorBottles != null)
            {
                ColorBottleMiniLogic mini = gameObject.AddComponent<ColorBottleMiniLogic>();
                mini.Initialize(fd);
                _miniLogics.Add(mini);
            }
        }

        /// <summary>
        /// Returns true at the first cell whose yogurt value is positive; a field with no such cell
        /// returns false.
        /// </summary>
        private bool HasCoral(Match3Level.FieldData fd)
        {
            foreach (Match3Level.LineData line in fd.lines)
                foreach (Match3Level.CellData cell in line.cells)
                    if (cell.yogurt > 0)
                        return true;
            return false;
        }

        /// <summary>
        /// Returns true for an empty list, so a level without mini logics counts as all complete.
        /// </summary>
        protected virtual bool IsAllMiniLogicsComplete()
        {
            foreach (LevelMiniLogic logic in _miniLogics)
                if (!logic.IsComplete)
                    return false;
            return true;
        }
        
        /// <summary>
        /// Stops both countdown coroutines and restarts the one for the current mode.
        /// IsFirstMoveMaked is already true after the first move, so the new routine goes straight
        /// to counting without marking a first move again.
        /// </summary>
        public virtual void SoftRestart()
        {
            if (_mainRoutineRef != null)
                StopCoroutine(_mainRoutineRef);
            if (_timerRoutineRef != null)
                StopCoroutine(_timerRoutineRef);

            if (_timerSession)
                _timerRoutineRef = StartCoroutine(TimerRoutine());
            else
                _mainRoutineRef = StartCoroutine(MainRoutine());
        }

        private void OnDestroy()
        {
            // Removes the handler from the static event so this destroyed component is no longer
            // called.
            ControlAssistant.OnSelectSlot -= ApplyBoost;
            if (_boosterSwap)
                Destroy(_boosterSwap);
            foreach (var miniLogic in _miniLogics)
            {
                Destroy(miniLogic);
            }
        }

        /// <summary>
        /// Idempotent: the flag is set before any other work, so a later call returns early even if
        /// this one threw. Analytics, the started-level record and save, and then the one-shot
        /// first-move handlers run in that order.
        /// </summary>
        public void ProcessFirstMove()
        {
            try
            {
                if (IsFirstMoveMaked) { return; }

                IsFirstMoveMaked = true;
                AnalyticsCollector.OnLevelStart();

                // This start record is mirrored by the Match3LevelStarted(false) calls in the
                // finish routines.
                if (_finishHandler.CheckLevelWasStarted)
                {
                    GameController.Instance.Match3LevelStarted(true);
                    if (SequenceMode)
                    {
                        GameController.Instance.DailyChallenges.StartMatch3Level(true);
                    }
                    Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
                }

                if (OnFirstMoveMaked != null)
                    OnFirstMoveMaked();
                // Clearing the event makes the deferred booster handlers fire only once.
                OnFirstMoveMaked = null;
            }
            catch (Exception)
            {
                // Logs which singletons were null instead of rethrowing, so the calling coroutine
                // keeps running.
                AppUtils.LogToUnityServerWithLevel(string.Format("[LevelLogic.ProcessFirstMove] Error!  Nulls: _finishHandler:{0} Achievements:{1} AnalyticsController:{2} DailyChallenges:{3}", _finishHandler == null, Achievements.Instance == null, AnalyticsController.Instance == null, GameController.Instance.DailyChallenges == null));
            }
        }

        /// <summary>
        /// Returns whatever OnCollectItem returns, or false when it is unset.
        /// </summary>
        public virtual bool Collect(CollectItemData data)
        {
            if (OnCollectItem != null)
                return OnCollectItem(data);
            return false;
        }

        /// <summary>
        /// After completion each exploding powerup becomes flying coins, and before completion
        /// bombs feed the energy bar. The coin count comes from Constants.CoinsForBomb by chip id,
        /// or else 3 for a Rainbow or radius plus one for a Bomb. For example, a radius-2 bomb with
        /// no table entry gives 3 coins.
        /// </summary>
        public virtual void CollectEnergy(int energy, ChipBehaviour chipBeh = null)
        {
            if (IsComplete)
            {
                int coinsCount = 1;
                if (!Constants.CoinsForBomb.TryGetValue(chipBeh.GetChip().id, out coinsCount))
                    coinsCount = chipBeh is Rainbow ? 3 : (chipBeh as Bomb).Radius + 1;
                CollectCoinsFromBombs(chipBeh.transform, coinsCount);
            }
            else
            {
                // Rainbow chips never give energy before completion.
                if (chipBeh is Rainbow) { return; }

                if (OnCollectEnergy != null && _maxEnergyForRainbow > 0)
                    OnCollectEnergy(energy);

                if(chipBeh is Bomb)
                {
                    // The chain check runs before the energy is sent, so the second bomb of a move
                    // already gets the boosted amount.
                    CheckForExplosionChain(chipBeh as Bomb);
                    // Sends radius plus one energy particles. While a chain is active the energy
                    // is multiplied by BOMBS_CHAIN_ENERGY_BOOST and rounded to the nearest
                    // integer.
                    if (_maxEnergyForRainbow > 0)
                        StartCoroutine(CollectEnergyFromBombs(chipBeh.transform, (chipBeh as Bomb).Radius + 1, _hasExplosionChain ? Mathf.RoundToInt(energy * Constants.BOMBS_CHAIN_ENERGY_BOOST) : energy));
                }
            }
        }

        /// <summary>
        /// A chain is every bomb exploding while MovesCount keeps the same value. _lastExplosionPos
        /// holds the sum of their positions so the chain popup can use the average.
        /// </summary>
        private int _lastChainMovesCount;
        private Vector3 _lastExplosionPos;
        private int _chainLength;
        private bool _hasExplosionChain = false;
        /// <summary>
        /// The first bomb under a new move count resets the chain. The second bomb under the same
        /// count marks the chain and starts exactly one ExplosionChainRoutine; later bombs only
        /// grow the length and position sum.
        /// </summary>
        private void CheckForExplosionChain(Bomb bomb)
        {
            if(MovesCount != _lastChainMovesCount)
            {
                _lastChainMovesCount = MovesCount;
                _chainLength = 1;
                _lastExplosionPos = bomb.transform.position;
                _hasExplosionChain = false;
            }
            else
            {
                _lastExplosionPos += bomb.transform.position;
                _chainLength++;
                if (_chainLength == 2)
                {
                    _hasExplosionChain = true;
                    StartCoroutine(ExplosionChainRoutine(MovesCount));
                }
            }
        }

        /// <summary>
        /// Polls every 0.055 seconds. Any growth in the chain during the same move resets the idle
        /// counter. After four idle polls in a row, about 0.22 seconds, it shows the popup.
        /// </summary>
        private IEnumerator ExplosionChainRoutine(int movesCount)
        {
            int chainPrevLength = _chainLength;
            Vector3 explosionPos = _lastExplosionPos;
            int checks = 0;
            while (true)
            {
                yield return new WaitForSeconds(0.055f);
                if (chainPrevLength < _chainLength && MovesCount == movesCount)
                {
                    // Position sum and length are copied together so the average stays consistent.
                    explosionPos = _lastExplosionPos;
                    chainPrevLength = _chainLength;
                    checks = 0;
                }
                else
                {
                    checks = ++checks;
                    if (checks > 3)
                        break;
                }
            }

            // The flag is only cleared if no new move has started, since a new move may already
            // have begun its own chain.
            if (MovesCount == movesCount)
                _hasExplosionChain = false;
            // For example, three bombs at x 0, 2 and 4 give a sum of 6, divided by 3 for a popup
            // at x 2. The length shown is capped at BOMBS_MAX_CHAIN.
            OnExplosionChainEnd(explosionPos / chainPrevLength, Mathf.Clamp(chainPrevLength, 0, Constants.BOMBS_MAX_CHAIN));
        }

        public void OnExplosionChainEnd(Vector3 pos, int length)
        {
            HUDController.ShowExplosionChainPopup(pos, length);
        }

        /// <summary>
        /// Ignores zero and negative amounts, and always reports true.
        /// </summary>
        public virtual bool AddScore(int score)
        {
            if (score > 0)
                _score += score;
            return true;
        }

        /// <summary>
        /// Turns a full energy bar into a rainbow chip that flies from the bar onto a random
        /// eligible slot. It holds _spendingEnergy for the whole run, and
        /// SessionAssistant.main.matching while the chip is in flight.
        /// </summary>
        protected virtual IEnumerator SpentEnergyRoutine()
        {
            // Waits for any other spend to finish before taking the flag.
            while(_spendingEnergy)
                yield return 0;
            _spendingEnergy = true;
            // When the handler asks for no spending after the finish, the run stops here. The
            // energy the caller already reset to zero is not restored.
            if (_finished && _finishHandler.NonSpentEnergyOnFinish) {
                _spendingEnergy = false;
                yield break;
            }

            // With the limit exhausted, for example while an extra-moves offer is open, the spawn
            // waits until moves or time are added.
            if (_timerSession)
                yield return new WaitWhile(() => _timeLeft <= 0f);
            else
                yield return new WaitWhile(() => _movesCount <= 0);

            HUDController.GetEnergyBar().PlayFilledAnim();
            AudioAssistant.Shot("CreateRainbow");

            float startWaitTime = Time.time;

            yield return new WaitUntil(() => SessionAssistant.main.CanIWait() || _finished);

            float diff = Time.time - startWaitTime;
            // Keeps the filled animation on for at least 0.2 seconds: becoming idle after 0.05
            // seconds adds 0.15 seconds more.
            if (diff < 0.2f)
                yield return new WaitForSeconds(0.2f - diff);

            HUDController.GetEnergyBar().StopFilledAnim();

            // The limit is checked again because it may have run out during the wait.
            if (!_finished)
            {
                if (_timerSession)
                    yield return new WaitWhile(() => _timeLeft <= 0f);
                else
                    yield return new WaitWhile(() => _movesCount <= 0);
            }
            HUDController.GetEnergyBar().HideRainbow();

            Vector3 chipBornPos = HUDController.GetEnergyBar().GetChipBornPos();
            chipBornPos.z = 0f;

            Slot slot = null;

            if (SpentEnergyExternalPredicate != null)
            {
                slot = FieldAssistant.main.GetRandomSlot(null, x => FieldAssistant.main.CanReplaceChip(x, true, true)
                && FieldAssistant.main.IsAnyNearSlot(x, SpentEnergyExternalPredicate));
            }
            else
            {
                slot = FieldAssistant.main.GetRandomSlot(null, x => FieldAssistant.main.CanReplaceChip(x, true, true)
                && !_lockReplaceIds.Contains(x.GetChip().id)
                && FieldAssistant.main.IsRainbowCanSwap(x));
            }

            // With no eligible slot or a hidden field, the bar refreshes and the flag is released
            // without spawning.
            if (slot == null || !MonoSingleton<FieldCamera>.Instance.IsFieldShown)
            {
                HUDController.GetEnergyBar().PlayRefreshAnim();
                _spendingEnergy = false;
                yield break;
            }

            // Raising matching keeps the session busy while the rainbow flies, and the matching
            // decrement at the end releases it.
            SessionAssistant.main.matching++;
            Chip rainbow = FieldAssistant.main.GetNewRainbow(slot.x, slot.y, chipBornPos);
            float animDuration = AnimationAssistant.main.NewRainbowFlyTo(rainbow.transform, slot.transform.position, Utils.Rotate2DVec(Vector3.left * 2f, UnityEngine.Random.Range(-30, 30)), 0.9f, 0.9f, 1.5f, 0.8f, 12f);
            AudioAssistant.Shot("CreateRainbow", animDuration - 0.2f);

            // Lifts the flying chip's sprites above the field; they are lowered again once the
            // chip is placed.
            foreach (var sr in rainbow.GetComponentsInChildren<SpriteRenderer>()) {
                sr.sortingOrder += 100;
            }

            yield return new WaitForSeconds(0.3f);
            HUDController.GetEnergyBar().PlayRefreshAnim();
            // Shows the current _energy, which may already hold new energy collected during the
            // spend.
            HUDController.SetScore(_energy, (float)_energy / _maxEnergyForRainbow);

            yield return new WaitForSeconds(animDuration - 0.25f);

            // The field can be hidden during the flight, in which case the chip is hidden instead
            // of placed.
            if (slot == null || !MonoSingleton<FieldCamera>.Instance.IsFieldShown)
            {
                rainbow.HideChip();
            }
            else
            {
                // Any chip already in the slot is hidden before the rainbow takes its place.
                if (slot.GetChip())
                    slot.GetChip().HideChip();
                slot.SetChip(rainbow);

                foreach (var sr in rainbow.GetComponentsInChildren<SpriteRenderer>()) {
                    sr.sortingOrder -= 100;
                }
            }

            _spendingEnergy = false;
            SessionAssistant.main.matching--;
        }

        /// <summary>
        /// Handles slot selection from ControlAssistant. Only the Hammer booster is applied here,
        /// and only while it is selected.
        /// </summary>
        public virtual void ApplyBoost(Slot slot)
        {
            if (slot == null) return;

            if (GameController.Instance.IsBoosterSelected(BoosterType.Hammer))
            {
                BoostManager.ApplyHammerBoost(slot);
            }
        }

        /// <summary>
        /// Applies purchased goods. Extra bundles, time and moves return true. ReturnLizards only
        /// acts when a LizardMiniLogic exists, and other goods types return false.
        /// </summary>
        public virtual bool ApplyGoods(Goods goods)
        {
            if (goods is ExtraBundle)
            {
                ExtraBundle bundle = goods as ExtraBundle;

                // Tracks an achievement use for each non-zero booster kind in the bundle before
                // placing the powerups.
                if (bundle.BombsCount > 0)
                    Achievements.Instance.TrackUseBooster(BoosterType.Bomb);
                if (bundle.DynamiteCount > 0)
                    Achievements.Instance.TrackUseBooster(BoosterType.Dynamite);
                if (bundle.WarheadsCount > 0)
                    Achievements.Instance.TrackUseBooster(BoosterType.Warhead);
                if (bundle.LightningCount > 0)
                    Achievements.Instance.TrackUseBooster(BoosterType.Lightning);
                if (bundle.HammerCount > 0)
                    Achievements.Instance.TrackUseBooster(BoosterType.Hammer);
                if (bundle.SwapCount > 0)
                    Achievements.Instance.TrackUseBooster(BoosterType.Swap);

                // Each unit of a bundle kind places one powerup with its code; Hammer and Swap go
                // into the booster inventory instead.
                for (int i = 0; i < bundle.BombsCount; i++)
                    FieldAssistant.main.ReplaceRandomChipToPowerup(1, RandomSlotForBombCondition);
                for (int i = 0; i < bundle.DynamiteCount; i++)
                    FieldAssistant.main.ReplaceRandomChipToPowerup(2, RandomSlotForBombCondition);
                for (int i = 0; i < bundle.WarheadsCount; i++)
                    FieldAssistant.main.ReplaceRandomChipToPowerup(3, RandomSlotForBombCondition);
                for (int i = 0; i < bundle.MegaBombCount; i++)
                    FieldAssistant.main.ReplaceRandomChipToPowerup(4, RandomSlotForBombCondition);
                for (int i = 0; i < bundle.DepthBombCount; i++)
                    FieldAssistant.main.ReplaceRandomChipToPowerup(5, RandomSlotForBombCondition);
                for (int i = 0; i < bundle.LightningCount; i++)
                    FieldAssistant.main.ReplaceRandomChipToRainbow(RandomSlotForRainbowCondition);
                if (bundle.HammerCount > 0)
                    GameController.Instance.AddBooster(BoosterType.Hammer, bundle.HammerCount);
                if (bundle.SwapCount > 0)
                    GameController.Instance.AddBooster(BoosterType.Swap, bundle.SwapCount);
                HUDController.RefreshBoosterButtons();

                // Only the limit that matches the session type is added: a moves level ignores
                // TimeAdd and a timer level ignores MovesCount. The session resumes only if the
                // limit is positive afterwards.
                if (_timerSession)
                {
                    TimeLeft += bundle.TimeAdd;
                    if (OnTimeAdd != null)
                        OnTimeAdd(bundle.TimeAdd);
                    if (TimeLeft > 0f)
                        SessionAssistant.main.ContinueSession();
                }
                else
                {
                    MovesCount += bundle.MovesCount;
                    if (OnMovesAdd != null)
                        OnMovesAdd(bundle.MovesCount);
                    if (MovesCount > 0)
                        SessionAssistant.main.ContinueSession();
                }

                return true;
            }
            // Added regardless of session type.
            if (goods is ExtraTime)
            {
                TimeLeft += (goods as ExtraTime).Count;
                if (OnTimeAdd != null)
                    OnTimeAdd((goods as ExtraTime).Count);
                if (TimeLeft > 0f)
                    SessionAssistant.main.ContinueSession();
                return true;
            }
            if (goods is ExtraMoves)
            {
                MovesCount += (goods as ExtraMoves).Count;
                if (OnMovesAdd != null)
                    OnMovesAdd((goods as ExtraMoves).Count);
                if (MovesCount > 0)
                    SessionAssistant.main.ContinueSession();
                return true;
            }
            if (goods is ReturnLizards)
            {
                // The found component is used as a bool through Unity's object truth test, then
                // searched again to get it.
                if (_miniLogics.Find(x => x is LizardMiniLogic))
                {
                    LizardMiniLogic logic = _miniLogics.Find(x => x is LizardMiniLogic) as LizardMiniLogic;
                    logic.MoveLizardsDown((goods as ReturnLizards).Count);
                    // Play resumes only if the lizards did not leave the mini logic failed.
                    if (!logic.IsFailed)
                        SessionAssistant.main.ContinueSession();
                }
            }
            return false;
        }

        /// <summary>
        /// Waits until _movesCount differs from the starting value, then marks the first move. It
        /// then waits for moves to reach zero, locks input and waits until the session may finish.
        /// If the level is still not complete it starts the failure path.
        /// </summary>
        protected virtual IEnumerator MainRoutine()
        {
            while(!IsFirstMoveMaked)
            {
                if (_movesCount == _startMovesCount)
                    yield return 0;
                else
                    ProcessFirstMove();
            } 

            while (MovesCount > 0)
                yield return 0;

            ControlAssistant.LockInput();
            yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIFinish, 0.5f));

            if (!IsComplete)
            {
                // Clamps the counter to zero through the property so the HUD updates.
                MovesCount = 0;
                _failsCount++;
                _mainRoutineRef = null;
                StartCoroutine(NoMovesRoutine());
            }
        }

        /// <summary>
        /// Same flow as MainRoutine but counts time down. The timer ticks in 0.1-second steps only
        /// while SessionAssistant.IsPlaying, so pauses freeze it; 60 seconds takes 600 ticks.
        /// </summary>
        protected virtual IEnumerator TimerRoutine()
        {
            while (!IsFirstMoveMaked)
            {
                if (_movesCount == _startMovesCount)
                    yield return 0;
                else
                    ProcessFirstMove();
            }

            WaitForSeconds wait_100 = new WaitForSeconds(0.1f);
            while (TimeLeft > 0f)
            {
                yield return wait_100;
                if (SessionAssistant.IsPlaying)
                    TimeLeft -= 0.1f;
            }

            ControlAssistant.LockInput();
            yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIFinish, 0.5f));

            if (!IsComplete)
            {
                // Written to the field directly, so the HUD keeps its last value.
                _timeLeft = 0f;
                _failsCount++;
                _timerRoutineRef = null;
                StartCoroutine(NoTimeRoutine());
            }
        }

        /// <summary>
        /// Spawns one flying coin per count toward collect-panel slot 14, the same slot
        /// FinishLevelRoutine fills with the reward. Each coin adds one to the count when its
        /// flight ends.
        /// </summary>
        private void CollectCoinsFromBombs(Transform trans, int coinsCount)
        {
            if (trans == null) return;

            Vector3? pos = HUDController.GetCollectPanelSlotPos(14);
            if (pos != null)
            {
                for (int i = 0; i < coinsCount; i++)
                {
                    EffectBase eff = MonoSingleton<PoolManager>.Instance.FlyCoin_Pool.GetObject().Spawn(null, trans.position);
                    FlyAnimation anim = eff.GetComponent<FlyAnimation>();
                    float animDuration = anim.FlyTo(pos.Value, 1f, 1f);
                    StartCoroutine(AddCollectSlotValue(eff.gameObject, 14, 1, animDuration));
                }
            }
        }

        /// <summary>
        /// The particles are visual only. The energy is applied once after the longest flight, at
        /// least 0.5 seconds, and only when no spend is running. For example, with capacity 10, 8
        /// plus 4 is capped at 10, which fills the bar, resets it to 0 and starts a rainbow spawn;
        /// the extra 2 is lost.
        /// </summary>
        private IEnumerator CollectEnergyFromBombs(Transform trans, int count, int energy)
        {
            if (trans == null) yield break;

            ParticleSystem rainbow = HUDController.GetEnergyBar().bubblesPS;
            Vector3 slotPos = rainbow.transform.position;

            float maxDuration = 0.5f;
            for (int i = 0; i < count; i++)
            {
                EffectBase coin = MonoSingleton<PoolManager>.Instance.FlyEnergy_Pool.GetObject().Spawn(null, trans.position);
                FlyAnimation anim = coin.GetComponent<FlyAnimation>();
                float animDuration = anim.FlyTo(slotPos, 1f, 1f);
                if (animDuration > maxDuration)
                    maxDuration = animDuration;
                coin.Invoke("Despawn", animDuration + 0.5f);
            }

            yield return new WaitForSeconds(maxDuration);

            while (_spendingEnergy)
                yield return 0;

            AudioAssistant.Shot("FlaskFill");
            _energy = Mathf.Min(_maxEnergyForRainbow, _energy + energy);
            HUDController.SetScore(_energy, (float)_energy / _maxEnergyForRainbow);
            if (_energy == _maxEnergyForRainbow)
            {
                _energy = 0;
                StartCoroutine(SpentEnergyRoutine());
            }
        }

        /// <summary>
        /// After the delay it adds to the coin count and HUD, then returns the object to its pool,
        /// or destroys it if it is not poolable.
        /// </summary>
        private IEnumerator AddCollectSlotValue(GameObject go, int slotId, int count, float delay)
        {
            WaitForSeconds wait = new WaitForSeconds(delay);
            yield return wait;

            _collectedCoinsCount += count;
            AudioAssistant.Shot("CoinsAdd");
            HUDController.SetCollectPanelSlotData(slotId, _collectedCoinsCount);

            IUnityPoolable poolable = go.GetComponent<IUnityPoolable>();
            if (poolable != null)
                poolable.Despawn();
            else
                Destroy(go);
        }

        /// <summary>
        /// Starts finishing once the level reports complete; the _finished guard in
        /// FinishLevelRoutine stops repeated starts.
        /// </summary>
        public void CheckComplete()
        {
            if (IsComplete && !IsFinished)
                StartCoroutine(FinishLevelRoutine());
        }

        /// <summary>
        /// Waits until the session is idle, pauses it and lets the finish handler decide what
        /// happens on failure.
        /// </summary>
        protected virtual IEnumerator NoMovesRoutine()
        {
            yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.5f));
            SessionAssistant.main.PauseSession();
            _finishHandler.OnLevelWasFailed();
        }

        /// <summary>
        /// Unlike NoMovesRoutine, it opens the "TimeUp" window directly instead of going through
        /// the finish handler.
        /// </summary>
        protected virtual IEnumerator NoTimeRoutine()
        {
            yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.5f));

            SessionAssistant.main.PauseSession();
            UIBaseWindow window = UIMainController.Instance.GetWindow("TimeUp");
            window.OpenWindow();
        }

        /// <summary>
        /// Marks the level finished and records completion. It then locks input and ends the
        /// started-level record. When the handler grants a reward it stops the countdown, converts
        /// leftover moves or time into powerups and waits for them to settle. Finally it hides the
        /// field, ends the session and reports the reward and collected coins.
        /// </summary>
        protected IEnumerator FinishLevelRoutine()
        {
            if (_finished) yield break;

            _finished = true;
            AppUtils.EnableScreenSleep(false);
            AnalyticsCollector.OnLevelComplete();
            FUEController.StopTutor();
            // In debug mode it stops after analytics and the tutorial, leaving input unlocked and
            // the session running.
            if (__debugMode) yield break;
            ControlAssistant.LockInput();
            HUDController.DisableBoosterPanel();

            if (_finishHandler.CheckLevelWasStarted)
            {
                if (SequenceMode)
                {
                    GameController.Instance.DailyChallenges.StartMatch3Level(false);
                }
                GameController.Instance.Match3LevelStarted(false);
                Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
            }

            if (_finishHandler.RewardForLevelComplete)
            {
                // The count starts at the base reward. Coins collected through CollectEnergy after
                // this point add to it one by one.
                _collectedCoinsCount = _rewardForLevelComplete;
                HUDController.ResetProgress();
                HUDController.AddSlotToCollectPanel(14);
                HUDController.SetCollectPanelSlotData(14, _collectedCoinsCount);

                if (_timerSession)
                {
                    StopCoroutine(_timerRoutineRef);
                    _timerRoutineRef = null;
                    yield return StartCoroutine(ConvertLeftTimeToPowerups());
                }
                else
                {
                    StopCoroutine(_mainRoutineRef);
                    _mainRoutineRef = null;
                    yield return StartCoroutine(ConvertLastMovesToPowerups());
                }

                yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 1f));
            }

            SessionAssistant.main.isPlaying = false;
            yield return StartCoroutine(MonoSingleton<FieldCamera>.Instance.HideFieldRoutine());
            SessionAssistant.main.EndSession();
            _finishHandler.OnLevelWasFinished(CurrLevelId, _rewardForLevelComplete, _collectedCoinsCount);
            AppUtils.EnableScreenSleep(true);
        }

        /// <summary>
        /// Same finish flow as FinishLevelRoutine, but leftover moves or time are not converted
        /// into powerups. The coin total is computed directly instead.
        /// </summary>
        public IEnumerator ForceFinishLevel()
        {
            if (_finished) yield break;

            _finished = true;

            AnalyticsCollector.OnLevelComplete();
            FUEController.StopTutor();

            ControlAssistant.LockInput();
            HUDController.DisableBoosterPanel();

            if (_finishHandler.CheckLevelWasStarted)
            {
                if (SequenceMode)
                {
                    GameController.Instance.DailyChallenges.StartMatch3Level(false);
                }
                GameController.Instance.Match3LevelStarted(false);
                Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
            }

            if (_finishHandler.RewardForLevelComplete)
            {
                // Adds in long so a timer session's int.MaxValue moves cannot overflow. For
                // example, a reward of 50 plus 12 moves gives 62, and 50 plus int.MaxValue gives
                // int.MaxValue.
                _collectedCoinsCount = (int)Math.Min((long)_rewardForLevelComplete + _movesCount, int.MaxValue);
                HUDController.ResetProgress();
                HUDController.AddSlotToCollectPanel(14);
                HUDController.SetCollectPanelSlotData(14, _collectedCoinsCount);

                if (_timerSession)
                {
                    StopCoroutine(_timerRoutineRef);
                    _timerRoutineRef = null;
                }
                else
                {
                    StopCoroutine(_mainRoutineRef);
                    _mainRoutineRef = null;
                }

                yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 1f));
            }

            SessionAssistant.main.isPlaying = false;
            yield return StartCoroutine(MonoSingleton<FieldCamera>.Instance.HideFieldRoutine());
            SessionAssistant.main.EndSession();
            // Both values are clamped to 0–100 only for the report, after the HUD has shown the
            // unclamped count.
            _rewardForLevelComplete = Mathf.Clamp(_rewardForLevelComplete, 0, 100);
            _collectedCoinsCount = Mathf.Clamp(_collectedCoinsCount, 0, 100);
            _finishHandler.OnLevelWasFinished(CurrLevelId, _rewardForLevelComplete, _collectedCoinsCount);
            AppUtils.EnableScreenSleep(true);
        }

        /// <summary>
        /// Spends leftover moves in batches of at most six. Each move adds a random powerup of code
        /// 0 or 1 to a random replaceable slot, after the appear effect's duration. After each
        /// batch it waits 1.1 seconds and detonates everything. For example, 14 moves give batches
        /// of 6, 6 and 2. A move is spent even when no slot is found.
        /// </summary>
        protected virtual IEnumerator ConvertLastMovesToPowerups()
        {
            yield return StartCoroutine(CollapseAllPowerups());
            int count = 0;
            WaitForSeconds wait_100 = new WaitForSeconds(0.1f);
            while(MovesCount > 0)
            {
                count = Mathf.Min(MovesCount, 6);
                while(count > 0)
                {
                    count--;
                    MovesCount--;

                    Slot slot = FieldAssistant.main.GetRandomSlotToReplaceChip(true);
                    if (slot)
                    {
                        AudioAssistant.Shot("CreateBomb");
                        EffectBase eff = MonoSingleton<PoolManager>.Instance.BombAppearEffect_Pool.GetObject().Spawn(null, slot.transform.position);
                        FieldAssistant.main.AddPowerupWithDelay(slot.x, slot.y, UnityEngine.Random.Range(0, 2), eff.GetActualDuration());
                    }
                    yield return wait_100;
                }
                yield return new WaitForSeconds(1.1f);
                yield return StartCoroutine(CollapseAllPowerups());
            }
        }

        /// <summary>
        /// Truncates to whole seconds, and each powerup then costs 5 seconds in batches of at most
        /// six. For example, 37.8 becomes 37. The first batch places 6 and leaves 7, and the next
        /// batch places 2 more, ending at 0.
        /// </summary>
        protected virtual IEnumerator ConvertLeftTimeToPowerups()
        {
            yield return StartCoroutine(CollapseAllPowerups());
            int count = 0;
            WaitForSeconds wait_100 = new WaitForSeconds(0.1f);
            TimeLeft = (int)TimeLeft;
            while (TimeLeft > 0f)
            {
                count = Mathf.Min(Mathf.CeilToInt(TimeLeft / 5f), 6);
                while (count > 0)
                {
                    count--;
                    TimeLeft = Mathf.Max(0f, TimeLeft - 5f);
                    // Drops remainders under one second so the loop ends.
                    if (TimeLeft < 1f)
                        TimeLeft = 0f;
                    Slot slot = FieldAssistant.main.GetRandomSlotToReplaceChip(true);
                    if (slot)
                    {
                        AudioAssistant.Shot("CreateBomb");
                        EffectBase eff = MonoSingleton<PoolManager>.Instance.BombAppearEffect_Pool.GetObject().Spawn(null, slot.transform.position);
                        FieldAssistant.main.AddPowerupWithDelay(slot.x, slot.y, UnityEngine.Random.Range(0, 2), eff.GetActualDuration());
                    }
                    yield return wait_100;
                }
                yield return new WaitForSeconds(1.1f);
                yield return StartCoroutine(CollapseAllPowerups());
            }
        }

        /// <summary>
        /// Detonates every powerup on the field until none remain. Rainbows go first, one random
        /// rainbow per pass. When no rainbows are left, bombs are shuffled and destroyed 0.3
        /// seconds apart: all of them when there are seven or fewer, otherwise half, so 12 bombs
        /// lose 6. After each pass it waits for the session to go idle and scans again.
        /// </summary>
        protected virtual IEnumerator CollapseAllPowerups()
        {
            yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.2f));
            
            int max;
            List<Chip> powerUp = FindRainbows();
            Slot randSlot;
            bool rainbows = powerUp.Count > 0;
            if (!rainbows)
                powerUp = FindBombs();
            while (powerUp.Count > 0)
            {
                SessionAssistant.EventCount++;
                if (rainbows)
                {
                    Chip rainbow = powerUp[UnityEngine.Random.Range(0, powerUp.Count)];
                    if (rainbow.parentSlot != null)
                    {
                        randSlot = FieldAssistant.main.GetRandomSlotToReplaceChip(true);
                        // Before DestroyChip, the rainbow's prevSlot is set to the allSlotsForChip
                        // entry for a random replaceable slot, and its lockDestroy flag is
                        // cleared.
                        rainbow.prevSlot = FieldAssistant.main.allSlotsForChip.Find(x => x.slot == randSlot);
                        rainbow.lockDestroy = false;
                        rainbow.DestroyChip();
                    }
                }
                else
                {
                    powerUp = powerUp.OrderBy(x => UnityEngine.Random.value).ToList();
                    max = powerUp.Count > 7 ? (int)(powerUp.Count * 0.5f) : powerUp.Count;
                    for (int i = 0; i < max; i++)
                    {
                        // Chips destroyed by earlier explosions in the same pass test false and
                        // are skipped.
                        if (powerUp[i])
                        {
                            powerUp[i].DestroyChip();
                            yield return new WaitForSeconds(0.3f);
                        }
                    }
                }
                // Waits for the cascade to settle before scanning again, so newly created powerups
                // are picked up on the next pass.
                while (!SessionAssistant.main.CanIWait())
                    yield return 0;
                yield return new WaitForSeconds(0.1f);
                powerUp = FindRainbows();
                rainbows = powerUp.Count > 0;
                if (!rainbows)
                    powerUp = FindBombs();
            }
            yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));
        }

        /// <summary>
        /// Skips destroyed entries in FieldAssistant.main.allBombs and returns their chips.
        /// </summary>
        public List<Chip> FindBombs()
        {
            List<Chip> ret = new List<Chip>();
            foreach (var bomb in FieldAssistant.main.allBombs)
            {
                if (bomb)
                {
                    ret.Add(bomb.GetChip());
                }
            }
            return ret;
        }

        /// <summary>
        /// Same as FindBombs for FieldAssistant.main.allRainbows, reading the Chip component of
        /// each live entry.
        /// </summary>
        public List<Chip> FindRainbows()
        {
            List<Chip> ret = new List<Chip>();
            foreach (var rainbow in FieldAssistant.main.allRainbows)
            {
                if (rainbow)
                    ret.Add((rainbow).GetComponent<Chip>());
            }
            return ret;
        }

        /// <summary>
        /// Returns the first mini logic of type T in list order, or null.
        /// </summary>
        public T GetMiniLogic<T>() where T : LevelMiniLogic
        {
            return _miniLogics.Find(x => x is T) as T;
        }

        /// <summary>
        /// When set, FinishLevelRoutine stops right after analytics and the tutorial stop.
        /// </summary>
        internal bool __debugMode;

        protected int GetStarsCount()
        {
            // Always reports one star.
            return 1;
        }

        protected int GetCoinsCount(int movesCount, int powerupCount)
        {
            // Multiplies moves plus powerups by a random factor from 1.2 to 2 and rounds. For
            // example, 10 plus 5 gives between 18 and 30.
            return Mathf.RoundToInt((movesCount + powerupCount) * UnityEngine.Random.Range(1.2f, 2f));
        }

        /// <summary>
        /// The limit at session start, int.MaxValue in timer sessions. The countdown routines
        /// compare the current moves to it to detect the first move.
        /// </summary>
        protected int _startMovesCount;
    }
}
