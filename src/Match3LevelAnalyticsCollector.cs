/*
 * Gathers analytics for one match-3 level and sends them to AnalyticsController when the level
 * starts, completes or fails, and when the player refills turns, returns the lizard or uses a
 * booster. OnLevelStart must run first, because it records the start time and coin balance that
 * the completion and failure reports subtract from. The event handlers build up counters (tries,
 * refills, boosters, added moves and time), and these go into the end-of-level payload from
 * GetLevelEndAnalyticsData. On failure, remaining goals and field state are weighted into a
 * coefficient that decides whether the level was nearly won. Nothing is sent in sequence mode or
 * when no AnalyticsController instance exists.
 */
using System;
using System.Linq;
using Assets.Scripts.Core;
using Match3Engine;
using UnityEngine;

public class Match3LevelAnalyticsCollector
{
    private LevelLogic _levelLogic;
    private float _analyticsStartTime;
    private int _turnsRefillCount;
    private int _returnLizardCount;

    public Match3LevelAnalyticsCollector(LevelLogic levelLogic)
    {
        _levelLogic = levelLogic;
        // Fixed for the collector's lifetime; every tracking call and most counters check this
        // flag before doing anything.
        _enabled = !_levelLogic.SequenceMode;
    }

    private int Match3LevelId
    {
        get { return _levelLogic.CurrLevelId; }
    }

    private int TotalTries
    {
        // Both parts are counted before the _enabled check, so this total grows even when
        // reporting is off.
        get { return _turnsRefillCount + _returnLizardCount; }
    }

    public void OnLevelStart()
    {
        _analyticsStartTime = Time.time;
        TrackLevelStart();
        _coinsOnStart = GameController.Instance.GetCoins();
    }

    public void OnLevelComplete()
    {
        TrackLevelCompleted();
    }

    public void OnLevelFail()
    {
        TrackLevelFailed();
    }

    public void OnTurnsRefill(GameSettings.DealForFail deal)
    {
        // Counted before the gate, unlike _refillCount, _movesAdded and _timeAdded below, which
        // only change while reporting is active.
        _turnsRefillCount++;
        
        if (_enabled && AnalyticsController.HasInstance) {
            AnalyticsController.Instance.TrackUseTurnsRefill(deal.PackageIndex, deal.price);

            _refillCount++;
            _movesAdded += deal.moves;
            _timeAdded += deal.time;
        }
    }

    public void OnReturnLizard(int price)
    {
        _returnLizardCount++;
        
        if (_enabled && AnalyticsController.HasInstance) {
            AnalyticsController.Instance.TrackUseReturnLizard(price);
        }
    }

    public void OnUseBooster(BoosterType type)
    {
        if (_enabled && AnalyticsController.HasInstance) {
            _boostersUsed++;
            // Sends the stored booster count for this type plus one, read at the time of the call.
            AnalyticsController.Instance.TrackUsePowerUp(Match3LevelId, type, StorageController.Instance.Progress.Boosters[type] + 1);
        }
    }

    private void TrackLevelStart()
    {
        if (_enabled && AnalyticsController.HasInstance)
            AnalyticsController.Instance.TrackLevelStart(Match3LevelId);
    }

    private bool IsLevelNearWin()
    {
        var incompletedCoef = CalculateIncompletedCoef();
        // A total of 3 or less counts as near win; for example, 10 remaining fruits at 0.3 each
        // give 3.0, which qualifies.
        return incompletedCoef <= 3;
    }

    /// <summary>
    /// Adds the collect-goal weight when the level logic is a CollectLevelLogic, then each mini
    /// logic's share.
    /// </summary>
    private float CalculateIncompletedCoef()
    {
        var coef = 0f;
        var collectLogic = _levelLogic as CollectLevelLogic;
        if (collectLogic != null)
        {
            coef += CalculateIncompletedCoef(collectLogic);
        }

        foreach (var miniLogic in _levelLogic.GetMiniLogics())
        {
            coef += CalculateIncompletedCoef(miniLogic);
        }

        return coef;
    }

    /// <summary>
    /// Only honey mini logics add weight, one point per remaining honey; every other kind adds 0.
    /// </summary>
    private float CalculateIncompletedCoef(LevelMiniLogic miniLogic)
    {
        if (miniLogic is HoneyMiniLogic)
        {
            return ((HoneyMiniLogic) miniLogic).HoneyCount * 1f;
        }
        return 0;
    }

    private float CalculateIncompletedCoef(CollectLevelLogic collectLogic)
    {
        var coef = 0f;
        for (int j = 0; j < collectLogic.Collecting.Length; j++)
        {
            var collectingData = collectLogic.Collecting[j];
            // Goals that are already met or overshot give zero or a negative value here and are
            // skipped.
            var remains = (collectingData.need - collectingData.collected);
            if (remains > 0)
            {
                var chipType = (ChipType)collectingData.id;
                switch (chipType)
                {
                    // Color blocks and photo fragments are weighted from the live field instead of
                    // from remains, so their goal counts are not used.
                    case ChipType.ColorBlock:
                        coef += GetIncompletedCoefForColorBlocks();
                        break;
                    case ChipType.PhotoFrag:
                        coef += GetIncompletedCoefForPhotos();
                        break;
                    default:
                        coef += remains * GetCoefByChipType(chipType);
                        break;
                }
            }
        }
        return coef;
    }

    /// <summary>
    /// Each jelly layer on a cell that also holds a photo adds 0.5; cells with 2 and 1 such layers
    /// give 1.5. If either grid is null, the result is 0.
    /// </summary>
    private float GetIncompletedCoefForPhotos()
    {
        var photoCount = 0;
        var field = FieldAssistant.main.field;
        if (field.jellies != null && field.photo != null)
        {
            for (int nx = 0; nx < field.width; nx++)
            {
                for (int ny = 0; ny < field.height; ny++)
                {
                    if (field.jellies[nx, ny] > 0 && field.photo[nx, ny] > 0)
                    {
                        photoCount += field.jellies[nx, ny];
                    }
                }
            }
        }
        return photoCount * 0.5f;
    }

    private float GetIncompletedCoefForColorBlocks()
    {
        var field = FieldAssistant.main.field;
        // Only cells with a positive block value add AnalyticsConstants' missing-block weight; a
        // null blocks grid gives 0.
        return GetItems(field.blocks, field.width, field.height).Sum(x => x > 0 ? AnalyticsConstants.GetStatsMissingColorBlock(x) : 0f);
    }

    /// <summary>
    /// Yields lazily, column by column, and yields nothing for a null array; width and height come
    /// from the caller and are not checked against the array.
    /// </summary>
    private System.Collections.Generic.IEnumerable<T> GetItems<T>(T[,] array, int width, int height)
    {
        if( array != null)
        {
            for (int nx = 0; nx < width; nx ++)
            {
                for (int ny = 0; ny < height; ny ++)
                {
                    yield return array[nx, ny];
                }
            }
        }
    }
    
    /// <summary>
    /// Weight per remaining unit: fruits 0.3, jam 3, the other listed types 1, any unlisted type 0.
    /// </summary>
    private float GetCoefByChipType(ChipType chipType)
    {
        switch (chipType)
        {
            case ChipType.Cherry:
            case ChipType.Apple:
            case ChipType.Bilberry:
            case ChipType.Lemon:
            case ChipType.Grape:
            case ChipType.Raspberry:
                return 0.3f;
            case ChipType.Nut:
                return 1f;
            case ChipType.Ground:
                return 1f;
            case ChipType.Lizard:
                return 1f;
            case ChipType.Jam:
                return 3f;
            case ChipType.Ladybug:
                return 1f;
            default:
                return 0;
        }
    }

    private void TrackLevelCompleted()
    {
        if (_enabled && AnalyticsController.HasInstance) {
            // Moves left are reported only if the level was never failed; otherwise 0 is sent.
            var moves = _levelLogic.FailsCount == 0 ? _levelLogic.MovesCount : 0;
            var timePassed = Time.time - _analyticsStartTime;
            // The coin argument is the start balance minus the current one, so it is positive when
            // coins were spent during the level.
            AnalyticsController.Instance.TrackLevelCompleted(Match3LevelId,
                            moves,
                            (int) timePassed,
                            TotalTries,
                            _boostersUsed,
                            _refillCount,
                            _coinsOnStart - GameController.Instance.GetCoins(),
                            _levelLogic.Score,
                            GetLevelEndAnalyticsData());
        }
    }

    /// <summary>
    /// Splits the time or moves used into the level's base budget and the extra budget bought
    /// through refills.
    /// </summary>
    private LevelEndAnalyticsData GetLevelEndAnalyticsData()
    {
        var data = new LevelEndAnalyticsData();
        data.isTimerSession = _levelLogic.IsTimerSession;

        if (data.isTimerSession)
        {
            data.timeTotal = LevelLoadController.currLevelBalance != null ? LevelLoadController.currLevelBalance.time : 0;
            var timeLeft = (int) Mathf.Max(_levelLogic.TimeLeft, 0);
            // With no added time, spent equals total minus time left; a total of 60 with 15 left
            // gives 45.
            if (_timeAdded == 0)
            {
                data.timeSpent = data.timeTotal - timeLeft;
            }
            else
            {
                // With added time, the base budget counts as fully used, and the extra part spent
                // is added minus left; 20 added with 5 left gives 15.
                data.timeSpent = data.timeTotal;
                data.addTimeSpent = (int) _timeAdded - timeLeft;
            }
        }
        else
        {
            data.movesTotal = LevelLoadController.currLevelBalance != null ? LevelLoadController.currLevelBalance.steps : 0;
            if (_movesAdded == 0)
            {
                // Same split for moves; a budget of 25 with 7 left and no refills gives 18 spent.
                data.movesSpent = data.movesTotal - _levelLogic.MovesCount;
            }
            else
            {
                data.movesSpent = data.movesTotal;
                data.addMovesSpent = _movesAdded - _levelLogic.MovesCount;
            }
        }
        return data;
    }

    private void TrackLevelFailed()
    {
        if (_enabled && AnalyticsController.HasInstance) {
            var timePassed = Time.time - _analyticsStartTime;
            // Unlike completion, no moves-left value is sent, and the near-win flag is added.
            AnalyticsController.Instance.TrackLevelFailed(Match3LevelId,
                                                          (int) timePassed,
                                                          TotalTries,
                                                          IsLevelNearWin(),
                                                          _boostersUsed,
                                                          _refillCount,
                                                          _coinsOnStart - GameController.Instance.GetCoins(),
                                                          _levelLogic.Score,
                                                          GetLevelEndAnalyticsData());
        }
    }

    private bool _enabled;
    private int _boostersUsed;
    private int _refillCount;
    /// <summary>
    /// Set in OnLevelStart and compared with the current coin balance in both end reports.
    /// </summary>
    private int _coinsOnStart = 0;

    private int _movesAdded;
    /// <summary>
    /// Sum of the time bought through refills; any nonzero value switches the timer report to the
    /// split form.
    /// </summary>
    private float _timeAdded;
}
