/*
 * Covers a chip with a ground layer that marks it friable and locks it against swap, match and
 * replace, with an optional lock counter and jewel counter drawn as stacked child sprites. Hits
 * arrive through ClearChipFunction or DestroyChipFunction. While LockPower is above zero, a hit
 * takes one point and leaves the chip in place. Once it is zero, the ground is either handed to
 * the collect logic with a coin generator, when jewels remain and the logic accepts, or crushed
 * with an animation and destroyed. Independently, Update watches the session change counter and
 * refreshes the tile borders from neighbouring chips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  /*
   * 
   * Объект блокирующий нижнюю часть поля.
   * Накладывается всегда на Chip (Chip.id может быть любым).
   * 
   * LockPower - время жизни в ходах
   * Jewels - количество алмазов для получения
   * 
   * Ground будет жить, пока не закончится время жизни или не закончатся алмазы для получения.
   * После уничтожения заменяется на обычный Chip.
   * 
   */
  public class Ground : ChipBehaviour
  {
    public Sprite[]                locksSprites;
    public Sprite[]                jewelsSprites;
    public Sprite[]                sprites;

    public int LockPower = 0;
    public int Jewels    = 0;

    BorderedTile _tile;
    SpriteRenderer  _sr;
    SpriteRenderer  _midSr;
    SpriteRenderer  _topSr;
    Chip _chip;

    int   _prevChangesId;
    bool  _updateBorders;
    float _nextUpdateTime;

    void Awake()
    {
      _chip = GetComponent<Chip>();
      _chip.friable     = true;
      _chip.lockSwap    = true;
      _chip.lockMatch   = true;
      _chip.lockReplace = true;

      FieldAssistant.main.CacheItem(this);
      _sr = GetComponent<SpriteRenderer>();
      _tile = GetComponent<BorderedTile>();
    }

    void OnDestroy()
    {
      matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }

    void Update()
    {
      // A change of the session counter only flags a refresh, which then runs at most once per 0.2
      // s and 0.1 s late: a change at t=1.0 refreshes at 1.1, and further changes before 1.2 wait
      // for the next window.
      if(_prevChangesId != SessionAssistant.main.changes)
      {
        _prevChangesId  = SessionAssistant.main.changes;
        _updateBorders  = true;
      }
      if(_updateBorders && Time.time > _nextUpdateTime)
      {
        _updateBorders  = false;
        _nextUpdateTime = Time.time + 0.2f;

        Invoke("UpdateBorders", 0.1f);
      }
    }

    public void Initialize()
    {
      // Ids outside the sprites array keep the renderer's existing sprite.
      if(_chip.id < sprites.Length)
        _sr.sprite = sprites[_chip.id];

      SetLockPower(LockPower);
      UpdateBorders();
    }

    public override Chip GetChip(){
      return _chip;
    }

    public void SetLockPower(int power)
    {
      // Negative power clamps to zero, and locksSprites needs at least LockPower entries, so power
      // 2 uses locksSprites[1]. The lock layer sits at base order +4, above the jewel layer at +3.
      LockPower = Mathf.Max(0, power);
      
      if(LockPower > 0)
      {
        if(_topSr == null)
          _topSr = Utils.CreateChildSprite(transform, "TopSr", _sr.sortingOrder + 4);
        _topSr.sprite = locksSprites[LockPower - 1];
      }
      else if(_topSr)
        Destroy(_topSr);
    }

    public void SetJewels(int count)
    {
      Jewels = Mathf.Max(0, count);
      
      if(Jewels > 0)
      {
        if(_midSr == null)
          _midSr = Utils.CreateChildSprite(transform, "MidSr", _sr.sortingOrder + 3);
        _midSr.sprite = jewelsSprites[Jewels-1];
      }
      else if(_midSr)
        Destroy(_midSr);
    }

    void ClearChipFunction()
    {
      // Clearing lockDestroy and zeroing the lock before the coroutine sends it straight to the
      // destroy branch, so this path never just decrements the lock.
      _chip.lockDestroy = false;

      SetLockPower(0);
      StartCoroutine(DestroyChipFunction());
    }

    IEnumerator DestroyChipFunction()
    {
      if(LockPower <= 0)
      {
        matching = true;

        // When jewels remain and Collect accepts, the ground leaves its slot and is destroyed at
        // once, skipping the crush routine; a refusal falls through to the crush.
        if(Jewels > 0)
        {
          if(SessionAssistant.logic.Collect(new CollectItemData { 
            id = _chip.id, 
            item = transform, 
            bornPos = transform.position,
            objGenerator =  () => { return PoolManager.Instance.GroundCoin_Pool.GetObject().Spawn(null, Vector3.down*100).gameObject; }
          }))
          {
            matching = false;
            _chip.ParentRemove();
            Destroy(gameObject);
            yield break;
          }
        }
        yield return StartCoroutine(DestroyChipNowRoutine());
      }
      else
      {
        SetLockPower(LockPower - 1);
        
        // Resetting destroing keeps the chip on the field after a partial hit; lockDestroy is
        // lifted only when this hit brings the lock to zero, so the next hit destroys it.
        _chip.destroing = false;

		PoolManager.Instance.BlockCrushEffect_Pool.GetObject().Spawn(null, transform.position);

        if(LockPower == 0)
          _chip.lockDestroy = false;
      }
    }

    IEnumerator DestroyChipNowRoutine()
    {
      Animation anim = GetComponent<Animation>();
      _chip.animation.Play("Destroy");
      AudioAssistant.Shot("ChipCrush");
      SetJewels(0);

      // Only ids 0 to 5 get a crush effect, taken from the pool at the chip's id.
      if(_chip.id <= 5)
        PoolManager.Instance.BerryCrushEffect_Pools[_chip.id].GetObject().Spawn(null, transform.position);

      // The chip leaves its slot 0.1 s into the animation, and the object is destroyed only after
      // the Animation on this object stops playing.
      yield return new WaitForSeconds(0.1f);

      matching = false;
      _chip.ParentRemove();

      WaitWhile wait_anim = new WaitWhile(() => { return anim.isPlaying; });
      yield return wait_anim;

      Destroy(gameObject);
    }
    
    void UpdateBorders()
    {
      // Without a chip in a slot there is no position to test neighbours from.
      if(!_chip || !_chip.parentSlot)
        return;

      Slot parentSlot = _chip.parentSlot.slot;

      foreach(var dirPair in Utils.DirMap)
      {
        int[] dirVec = dirPair.Value;
        Slot nearSlot = FieldAssistant.main.GetSlot(parentSlot.x + dirVec[0], parentSlot.y + dirVec[1]);

        // A side is marked true unless the neighbour's chip has id 12 or carries a Soil shell;
        // off-field or empty neighbours also count as true.
        if(nearSlot != null && nearSlot.GetChip() != null)
          _tile.Env[dirPair.Key] = ! (nearSlot.GetChip().id == 12 || (nearSlot.GetChip().shell != null && nearSlot.GetChip().shell is Soil));
        else
          _tile.Env[dirPair.Key] = true;
      }
      _tile.UpdateState();
    }
  }
}
