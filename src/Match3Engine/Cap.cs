/*
 * Runs a special chip that cannot be matched, swapped or replaced and that grants extra moves when
 * destroyed. Pool exit sets the chip flags and caches the behaviour; pool entry and OnDestroy
 * clear matching and remove it from the cache. ClearChipFunction unlocks destruction and starts
 * DestroyChipFunction, which applies ExtraMoves after 0.1 s, detaches the chip and despawns once
 * its animation stops.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
  public class Cap : ChipBehaviour
  {
    public SpriteRenderer Sr;
    public int LockPower;
    /// <summary>
    /// The number of extra moves granted on destruction, and also the 1-based sprite index.
    /// </summary>
    public int MovesCount;
    public Sprite[] sprites;
    private Chip chip;

    private void Awake()
    {
      if (!(bool) Sr)
        this.Sr = this.GetComponentInChildren<SpriteRenderer>();
      this.chip = this.GetComponent<Chip>();
      this.chip.chipType = "FM";
    }

    private void OnDestroy()
    {
      this.matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }

    public override void OnPoolEnter()
    {
      base.OnPoolEnter();
      this.matching = false;
      this.chip.animation.Stop();
      this.StopAllCoroutines();
      FieldAssistant.main.RemoveCachedItem(this);
    }

    public override void OnPoolExit()
    {
      base.OnPoolExit();
      this.chip.lockMatch = true;
      this.chip.lockSwap = true;
      this.chip.lockReplace = true;
      this.chip.friable = true;
      this.chip.bonus = true;
      FieldAssistant.main.CacheItem(this);
    }

    public override Chip GetChip()
    {
      return this.chip;
    }

    /// <summary>
    /// Requires MovesCount from 1 to sprites.Length: MovesCount 2 shows sprites[1], while 0 would
    /// index -1 and throw.
    /// </summary>
    public void Initialize()
    {
      this.Sr.sprite = this.sprites[this.MovesCount - 1];
    }

    private void ClearChipFunction()
    {
      this.chip.lockDestroy = false;
      this.StartCoroutine(this.DestroyChipFunction());
    }

    private IEnumerator DestroyChipFunction()
    {
      // A locked chip cancels the destroy request and keeps its place.
      if (this.chip.lockDestroy)
      {
        this.chip.destroing = false;
      }
      else
      {
        this.matching = true;
        Animation anim = this.GetComponent<Animation>();
        this.chip.animation.Play("Destroy");
        AudioAssistant.Shot("ChipCrush");
        yield return new WaitForSeconds(0.1f);
        SessionAssistant.logic.ApplyGoods(new ExtraMoves()
        {
          Count = this.MovesCount
        });
        this.matching = false;
        this.chip.ParentRemove();
        yield return new WaitWhile(() => anim.isPlaying);
        this.Despawn();
      }
    }
  }
}
