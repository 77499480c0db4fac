/*
 * Soil shell placed over a chip. It locks the chip against swap, match and replace, lifts the
 * chip's renderers above the shell layer, and absorbs hits until its power reaches zero. At zero
 * it restores the chip's saved locks and sorting and removes itself. SetChip parents it to the
 * chip and calls Initialize, and the Process methods route match, explosion and nearby-match hits
 * into TryDestroyFunction, which takes at most one hit per session event. Update throttles border
 * refreshes on the session change counter and keeps the soil at the chip's position.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
  /*
   * 
   * Описание в классе Shell.
   * Чип будет защищён, пока оболочка не будет уничтожена.
   * Защищает Chip полностью, даже если Chip.id = 20.
   * 
   */
  public class Soil : Shell
  {
    public Sprite chipOverlay = null;
    public float chipScale = 1;

    protected BorderedTile      _tile;
    protected SpriteRenderer    _midSr, _topSr;

    protected bool _defChipLockMatch;

    void Awake()
    {
      FieldAssistant.main.CacheItem(this);
      _chip  = GetComponent<Chip>();
      _sr    = GetComponent<SpriteRenderer>();
      _tile  = GetComponent<BorderedTile>();

      // Starting _birth at the current event makes any hit during the creation event be ignored.
      _birth = SessionAssistant.EventCount;
    }

    void OnDestroy()
    {
      FieldAssistant.main.RemoveCachedItem(this);
    }
    
    string prevAnim;
    
    int   _prevChangesId;
    bool  _updateBorders;
    float _nextUpdateTime;

    void Update()
    {
      if(_prevChangesId != SessionAssistant.main.changes)
      {
        _prevChangesId  = SessionAssistant.main.changes;
        _updateBorders  = true;
      }
      // As with the ground tile, refreshes run at most once per 0.2 s, 0.1 s after they become
      // due.
      if(_updateBorders && Time.time > _nextUpdateTime)
      {
        _updateBorders  = false;
        _nextUpdateTime = Time.time + 0.2f;

        Invoke("DetectBorders", 0.1f);
      }

      //обновление позиции почвы
      if(_chip != null)
        transform.position = _chip.transform.position;
    }

    public override void SetChip(Chip chip)
    {
      _chip = chip;
      transform.SetParent(chip.transform, false);

      Initialize();
    }

    public override void Initialize()
    {
      if(_chip)
      {
        // The chip's own locks are saved so they can be restored when the soil breaks.
        _defChipLockSwap    = _chip.lockSwap;
        _defChipLockMatch   = _chip.lockMatch;
        _defChipLockReplace = _chip.lockReplace;
        // нижняя оболочка является частью чипа, поэтому блокируем возможность свапа
        _chip.lockSwap      = true;
        _chip.lockMatch     = true;
        _chip.lockReplace   = true;

        if(_chip.id != (int)Chip.SpecialType.Brick)
        {
          int sortOrder = 0;
          // After SetChip the soil is a child of the chip, and deactivating it keeps its own
          // renderers out of the active-only search, so only the chip's renderers are raised.
          // sortOrder ends at the highest raised order, and the overlay goes one above it.
          gameObject.SetActive(false);

          foreach(SpriteRenderer sr in _chip.GetComponentsInChildren<SpriteRenderer>(false))
          {
            sr.sortingOrder += (int)Depth.interactiveShell;
            if(sr.sortingOrder > sortOrder)
              sortOrder = sr.sortingOrder;
          }

          foreach(var p in _chip.GetComponentsInChildren<ParticleSystem>(false))
            p.GetComponent<Renderer>().sortingOrder += (int)Depth.interactiveShell;

          gameObject.SetActive(true);
          _chip.animation.Play("Locked");

          _midSr = Utils.CreateChildSprite(transform, "MidSr", sortOrder + 1);
          _midSr.sprite = chipOverlay;
        }
      }

      SetPower(power);
      DetectBorders();
    }

    public override void SetPower(int power)
    {
      // Power 1 has no crack layer, and higher power uses sprites[power - 2], so power 3 shows
      // sprites[1], drawn at base order +2.
      this.power = Mathf.Max(0, power);

      if(this.power > 1)
      {
        if(_topSr == null)
          _topSr = Utils.CreateChildSprite(transform, "TopSr", _sr.sortingOrder + 2);
        _topSr.sprite = sprites[this.power - 2];
      }
      else if(_topSr)
        Destroy(_topSr);
    }

    public override bool ProcessMatchIn()
    {
      StartCoroutine(TryDestroyFunction());
      // TryDestroyFunction does its work before any yield, so StartCoroutine applies the hit
      // before this return. For a bonus chip the result is true only if power is still above 1
      // afterwards: a hit from 3 gives true, a hit from 2 gives false, and power is unchanged if
      // the hit was refused. Non-bonus chips always get true.
      return GetChip().bonus ? power > 1 : true;
    }

    public override bool ProcessExplodeIn()
    {
      StartCoroutine(TryDestroyFunction());
      return GetChip().bonus ? power > 1 : true;
    }

    public override bool ProcessMatchNear(int nearId)
    {
      // Without a chip there is nothing to protect, so the nearby hit is not taken.
      if(GetChip())
      {
        StartCoroutine(TryDestroyFunction());
        return GetChip().bonus ? power > 1 : true;
      }
      return false;
    }

    protected override IEnumerator TryDestroyFunction()
    {
      // At most one hit lands per event: the first hit stamps _birth, and any further hit in the
      // same event, or in the creation event, is ignored.
      if(_birth == SessionAssistant.EventCount)
        yield break;
      if(power <= 0)
        yield break;

      _birth = SessionAssistant.EventCount;

      SetPower(power - 1);

      PoolManager.Instance.SoilCrushEffect_Pool.GetObject().Spawn(null, transform.position);

      AudioAssistant.Shot(CrushSoundName);

      if(power == 0)
      {
        // At zero the saved locks come back, the chip drops its shell reference, and its renderers
        // go back down by the shell depth before the soil is destroyed.
        _chip.lockSwap    = _defChipLockSwap;
        _chip.lockMatch   = _defChipLockMatch;
        _chip.lockReplace = _defChipLockReplace;
        _chip.shell       = null;
        if(_chip.id != (int)Chip.SpecialType.Brick)
        {
          foreach(SpriteRenderer sr in _chip.GetComponentsInChildren<SpriteRenderer>())
            sr.sortingOrder -= (int)Depth.interactiveShell;
          foreach(var p in _chip.GetComponentsInChildren<ParticleSystem>(false))
            p.GetComponent<Renderer>().sortingOrder -= (int)Depth.interactiveShell;
        }
        gameObject.SetActive(false);
        _chip.animation.Play("Idle");
        Destroy(gameObject);
      }
    }

    void DetectBorders()
    {
      if(!_chip || !_chip.parentSlot)
        return;

      Slot parentSlot = _chip.parentSlot.slot;

      foreach(var dirPair in Utils.DirMap)
      {
        int[] dirVec = dirPair.Value;
        Slot nearSlot = FieldAssistant.main.GetSlot(parentSlot.x + dirVec[0], parentSlot.y + dirVec[1]);

        // Uses the same rule as the ground borders: a side is true unless the neighbour has chip
        // id 12 or a Soil shell, and empty or off-field sides are true.
        if(nearSlot != null && nearSlot.GetChip() != null)
          _tile.Env[dirPair.Key] = ! (nearSlot.GetChip().id == 12 || (nearSlot.GetChip().shell != null && nearSlot.GetChip().shell is Soil));
        else
          _tile.Env[dirPair.Key] = true;
      }
      _tile.UpdateState();
    }
  }
}
