/*
 * Runs a bomb chip that explodes its own slot at once and then schedules explosions along its row
 * and/or column with delays that grow with distance. It then shakes the field, reports energy and
 * destroys itself. Caching happens in Awake and uncaching in OnDestroy. A destroy request in the
 * same event as the bomb's creation is refused by resetting destroing.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
  public class CrossBomb : ChipBehaviour
  {
    public bool horizontal;
    public bool vertical;
    public int color;
    public SpriteRenderer sr;
    public Sprite[] sprites;
    private Chip chip;
    private int birth;
    /// <summary>
    /// Energy amount passed to CollectEnergy when the bomb goes off.
    /// </summary>
    public int energy = 2;

    private void Awake()
    {
      FieldAssistant.main.CacheItem(this);
      if (!(bool) sr)
        sr = this.GetComponentInChildren<SpriteRenderer>();
      this.chip = this.GetComponent<Chip>();
      this.chip.lockMatch = true;
      this.chip.lockReplace = true;
      this.chip.powerup = Chip.PowerupType.Bomb;
      this.birth = SessionAssistant.EventCount;
      AudioAssistant.Shot("CreateBomb");
      // The sprite is set only when color indexes a sprite that exists.
      if (this.sprites.Length <= 0 || this.color >= this.sprites.Length)
        return;
      this.sr.sprite = this.sprites[this.color];
    }

    private void OnDestroy()
    {
      this.matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }

    private void Start()
    {
      if (!(bool) this.GetComponent<Animation>())
        return;
      this.GetComponent<Animation>().PlayQueued("BombIdle");
    }

    public override Chip GetChip()
    {
      return this.chip;
    }

    private IEnumerator DestroyChipFunction()
    {
      if (this.birth == SessionAssistant.EventCount)
      {
        this.chip.destroing = false;
      }
      else
      {
        this.matching = true;
        Animation anim = this.GetComponent<Animation>();
        this.chip.animation.Play("Destroy");
        AudioAssistant.Shot(Constants.BombCrushSounds[0]);
        MonoSingleton<PoolManager>.Instance.BombCrushEffect_Pools[1].GetObject().Spawn(null, this.transform.position);
        MonoSingleton<PoolManager>.Instance.BombBlotEffect_Pools[1].GetObject().Spawn(null, this.transform.position);
        // A bomb outside any slot logs an error, resets its flags, and stays alive.
        if (this.chip.parentSlot == null)
        {
          Debug.LogError("[Bomb.DestroyChipFunction] Bomb not in slot");
          this.matching = false;
          this.chip.destroing = false;
        }
        else
        {
          // Coordinates are read before ParentRemove detaches the chip from its slot.
          int sx = this.chip.parentSlot.slot.x;
          int sy = this.chip.parentSlot.slot.y;
          this.chip.ParentRemove();
          FieldAssistant.main.GetSlot(sx, sy).ProcessExplode();
          yield return new WaitForEndOfFrame();
          float explosionDelay = 0.5f;
          if (this.horizontal)
          {
            int fieldWidth = FieldAssistant.fieldWidth;
            int i = 0;
            for (; i < fieldWidth; ++i)
            {
              if (i != sx)
              {
                Slot s = FieldAssistant.main.GetSlot(i, sy);
                if (s != null)
                {
                  int distance = Mathf.Abs(sx - s.x);
                  // Delay grows with distance: with width 9, a slot 3 away fires at 0.5 + 3/9 ×
                  // 0.2 ≈ 0.567 s.
                  float delay = explosionDelay + (float) distance / (float) fieldWidth * 0.2f;
                  s.Invoke("ProcessExplode", delay);
                }
              }
            }
          }
          if (this.vertical)
          {
            int fieldHeight = FieldAssistant.fieldHeight;
            int i = 0;
            while (i < fieldHeight)
            {
              // This loop does not skip sy, so the bomb's own slot gets a second ProcessExplode at
              // 0.5 s.
              Slot s = FieldAssistant.main.GetSlot(sx, i);
              if (s != null)
              {
                int distance = Mathf.Abs(sy - s.y);
                float delay = explosionDelay + (float) distance / (float) fieldHeight * 0.2f;
                s.Invoke("ProcessExplode", delay);
              }
              ++i;
            }
          }
          // Shake radius is 0.4 × the larger field dimension: 3.6 on a 9×8 field.
          AnimationAssistant.main.Explode(this.transform.position, (float) Mathf.Max(FieldAssistant.fieldWidth, FieldAssistant.fieldHeight) * 0.4f, 15f, 0.2f);
          SessionAssistant.logic.CollectEnergy(this.energy, this);
          // Destruction comes at 0.35 s, before the row and column explosions, but those were
          // invoked on the slots, so they still fire.
          yield return new WaitForSeconds(0.35f);
          this.matching = false;
          UnityEngine.Object.Destroy(this.gameObject);
        }
      }
    }
  }
}
