/*
 * Runs a pooled special chip that, when cleared, plays a destroy animation and crush effect, then
 * launches three debris projectiles from RocketStart at chosen target slots and explodes each slot
 * when its projectile lands. Pool exit registers the behaviour in the FieldAssistant item cache,
 * and pool entry or OnDestroy removes it again. The target search reads that cache for other item
 * kinds. ClearChipFunction drops the destroy lock and starts DestroyChipFunction, which waits for
 * TaskChipsDestroyRoutine to finish before detaching the chip from its slot and despawning.
 * Targets are reserved in a selected-slot list that SessionAssistant returns for this type; every
 * search stage skips and extends that list, and the reservations are released once the projectiles
 * land.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  public class Bombcorn : ChipBehaviour
  {
    /// <summary>
    /// Copied into chip.id by Initialize, used as the sprite index, and passed as the colour to
    /// each debris painter.
    /// </summary>
    public int Id;
    public SpriteRenderer Sr;
    public Sprite[] sprites;
    /// <summary>
    /// Spawn position for every debris projectile launched by TaskChipsDestroyRoutine.
    /// </summary>
    public Transform RocketStart;

    /// <summary>
    /// Chip on the same object, fetched in Awake; every lifecycle method and GetChip read it, so
    /// Awake must run first.
    /// </summary>
    private Chip chip;

    private void Awake()
    {
      if (!(bool) Sr)
        this.Sr = this.GetComponentInChildren<SpriteRenderer>();
      this.chip = this.GetComponent<Chip>();
      this.chip.chipType = "Bombcorn";
    }

    private void OnDestroy()
    {
      this.matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }

    /// <summary>
    /// The id is always copied, but the sprite changes only for a valid index: with 3 sprites and
    /// Id 5, the renderer keeps whatever sprite it already had.
    /// </summary>
    public void Initialize()
    {
      this.chip.id = this.Id;
      if (this.Id >= this.sprites.Length)
        return;
      this.Sr.sprite = this.sprites[this.Id];
    }

    /// <summary>
    /// Stopping coroutines here cuts off a running DestroyChipFunction, so a pooled object never
    /// finishes a destroy sequence after it has been returned.
    /// </summary>
    public override void OnPoolEnter()
    {
      base.OnPoolEnter();
      this.matching = false;
      this.chip.animation.Stop();
      this.StopAllCoroutines();
      FieldAssistant.main.RemoveCachedItem(this);
    }

    /// <summary>
    /// Resets the art root's local position and scale, fades in and then idles, and registers in
    /// the item cache so target searches can see it.
    /// </summary>
    public override void OnPoolExit()
    {
      base.OnPoolExit();
      this.chip.lockReplace = true;
      this.chip.artRoot.transform.localPosition = Vector3.zero;
      this.chip.artRoot.transform.localScale = Vector3.one;
      this.chip.animation.Play("FadeIn");
      this.chip.animation.PlayQueued("Idle");
      FieldAssistant.main.CacheItem(this);
    }

    public override Chip GetChip()
    {
      return this.chip;
    }

    /// <summary>
    /// Clearing lockDestroy before the coroutine starts makes DestroyChipFunction take the destroy
    /// branch rather than the locked one.
    /// </summary>
    private void ClearChipFunction()
    {
      this.chip.lockDestroy = false;
      this.StartCoroutine(this.DestroyChipFunction());
    }

    private IEnumerator DestroyChipFunction()
    {
      // While locked, the destroy request is cancelled by resetting destroing, and the chip stays
      // on the field.
      if (this.chip.lockDestroy)
      {
        this.chip.destroing = false;
      }
      else
      {
        this.chip.collapseToPowerup = false;
        this.matching = true;
        Animation anim = this.GetComponent<Animation>();
        this.chip.animation.Play("Destroy");
        MonoSingleton<PoolManager>.Instance.BombcornCrushEffect_Pool.GetObject().Spawn(null, this.transform.position);
        AudioAssistant.ShotForced(Constants.BombCrushSounds[1], 0.1f);
        // After a 0.5 s pause the coroutine blocks until all three projectiles have landed, and
        // only then detaches the chip from its slot.
        yield return new WaitForSeconds(0.5f);
        yield return this.StartCoroutine(this.TaskChipsDestroyRoutine(3));
        this.matching = false;
        this.chip.ParentRemove();
        // Waits on this object's Animation component, not chip.animation, before returning it to
        // the pool.
        yield return new WaitWhile(() => anim.isPlaying);
        this.Despawn();
      }
    }

    /// <summary>
    /// Fills up to pointsCount targets stage by stage: jelly slots on photos, grounds with jewels,
    /// fruitboxes, bottles, collect-goal blocks and chips, then any slot holding a chip or block.
    /// Each stage asks only for the remainder: for pointsCount 3, if photos give 1, grounds are
    /// asked for 2.
    /// </summary>
    protected IEnumerator TaskChipsDestroyRoutine(int pointsCount)
    {
      List<Slot> destSlots = new List<Slot>();
      // This reservation list is shared through SessionAssistant, so reservations persist beyond
      // this routine until the final loop removes them.
      List<Slot> globalSelectedSlots = SessionAssistant.GetSelectedSlots(this.GetType());
      // destSlots is still empty here, so this first stage runs whenever pointsCount is positive.
      if (destSlots.Count < pointsCount)
      {
        List<MonoBehaviour> photos = FieldAssistant.main.GetCachedItems(typeof (Photo));
        if (photos != null && photos.Count > 0)
        {
          List<Slot> grassOnPhotos = new List<Slot>();
          foreach (Photo photo in photos)
          {
            foreach (Slot ps in photo.Slots)
            {
              // A photo slot qualifies when it exists, has jelly, does not hold another Bombcorn,
              // and is not already reserved.
              if (!(ps == null) && !(ps.GetJelly() == null) && !(ps.GetChip() != null && ps.GetChip().chipType == "Bombcorn") && !globalSelectedSlots.Contains(ps))
                grassOnPhotos.Add(ps);
            }
          }
          if (grassOnPhotos.Count > 0)
          {
            List<Slot> randGrassSlots = Utils.GetRandomElements<Slot>(grassOnPhotos, x => true, pointsCount - destSlots.Count);
            destSlots.AddRange(randGrassSlots);
            globalSelectedSlots.AddRange(randGrassSlots);
          }
        }
      }
      if (destSlots.Count < pointsCount)
      {
        List<MonoBehaviour> grounds = FieldAssistant.main.GetCachedItems(typeof (Ground));
        if (grounds != null && grounds.Count > 0)
        {
          List<Slot> groundWithJewels = new List<Slot>();
          foreach (Ground ground in grounds)
          {
            // A ground qualifies only while it still has jewels and its chip sits in a slot that
            // is not reserved.
            if (ground.Jewels > 0 && ground.GetChip().parentSlot != null && !globalSelectedSlots.Contains(ground.GetChip().parentSlot.slot))
              groundWithJewels.Add(ground.GetChip().parentSlot.slot);
          }
          if (groundWithJewels.Count > 0)
          {
            List<Slot> randGroundSlots = Utils.GetRandomElements<Slot>(groundWithJewels, x => true, pointsCount - destSlots.Count);
            destSlots.AddRange(randGroundSlots);
            globalSelectedSlots.AddRange(randGroundSlots);
          }
        }
      }
      if (destSlots.Count < pointsCount)
      {
        List<MonoBehaviour> fruitboxes = FieldAssistant.main.GetCachedItems(typeof (Fruitbox));
        if (fruitboxes != null && fruitboxes.Count > 0)
        {
          List<Slot> fruitboxSlots = new List<Slot>();
          foreach (Fruitbox f in fruitboxes)
          {
            if (!globalSelectedSlots.Contains(f.slot))
              fruitboxSlots.Add(f.slot);
          }
          List<Slot> randFruitboxSlots = Utils.GetRandomElements<Slot>(fruitboxSlots, x => true, pointsCount - destSlots.Count);
          destSlots.AddRange(randFruitboxSlots);
          globalSelectedSlots.AddRange(randFruitboxSlots);
        }
      }
      if (destSlots.Count < pointsCount)
      {
        List<MonoBehaviour> bottles = FieldAssistant.main.GetCachedItems(typeof (Bottle));
        if (bottles != null && bottles.Count > 0)
        {
          List<Slot> bottleSlots = new List<Slot>();
          foreach (Bottle f in bottles)
          {
            if (!globalSelectedSlots.Contains(f.slot))
              bottleSlots.Add(f.slot);
          }
          List<Slot> randBottleSlots = Utils.GetRandomElements<Slot>(bottleSlots, x => true, pointsCount - destSlots.Count);
          destSlots.AddRange(randBottleSlots);
          globalSelectedSlots.AddRange(randBottleSlots);
        }
      }
      if (destSlots.Count < pointsCount)
      {
        // Goal id 17 adds random coloured, non-persistent blocks; ids 0 to 6 add matching chips
        // that are in a slot, not being destroyed and not reserved. Destroy-locked chips go with
        // the blocks into the locked list.
        CollectLevelLogic.CollectingProgressData[] collecting = SessionAssistant.logic.Collecting;
        List<Slot> collectChipSlots = new List<Slot>();
        List<Slot> lockedCollectChipSlots = new List<Slot>();
        foreach (CollectLevelLogic.CollectingProgressData c in collecting)
        {
          if (c.id == 17)
          {
            List<Slot> randBlocks = Utils.GetRandomElements<Slot>(new List<Slot>(FieldAssistant.main.allSlots), x =>
            {
              if (x.GetBlock() != null && x.GetBlock().color >= 0)
                return !x.GetBlock().persistant;
              return false;
            }, pointsCount - destSlots.Count);
            if (randBlocks != null)
              lockedCollectChipSlots.AddRange(randBlocks);
          }
          if (c.id <= 6)
          {
            foreach (Chip chip in FieldAssistant.main.allChips)
            {
              if (chip.id == c.id && !chip.destroing && !(chip.parentSlot == null) && !globalSelectedSlots.Contains(chip.parentSlot.slot))
              {
                if (chip.lockDestroy)
                  lockedCollectChipSlots.Add(chip.parentSlot.slot);
                else
                  collectChipSlots.Add(chip.parentSlot.slot);
              }
            }
          }
        }
        // Locked candidates (blocks and lockDestroy chips) are taken first, and plain collect
        // chips only fill whatever count remains.
        if (lockedCollectChipSlots.Count > 0)
        {
          List<Slot> randChipSlots = Utils.GetRandomElements<Slot>(lockedCollectChipSlots, x => true, pointsCount - destSlots.Count);
          destSlots.AddRange(randChipSlots);
          globalSelectedSlots.AddRange(randChipSlots);
        }
        if (destSlots.Count < pointsCount && collectChipSlots.Count > 0)
        {
          List<Slot> randChipSlots = Utils.GetRandomElements<Slot>(collectChipSlots, x => true, pointsCount - destSlots.Count);
          destSlots.AddRange(randChipSlots);
          globalSelectedSlots.AddRange(randChipSlots);
        }
      }
      if (destSlots.Count < pointsCount)
      {
        // Fallback picks one random unreserved slot holding a chip or block per missing point,
        // reserving each pick at once so the next iteration cannot choose it again.
        for (int i = destSlots.Count; i < pointsCount; ++i)
        {
          Slot picked = FieldAssistant.main.GetRandomSlot(x =>
          {
            if (x.GetChip() == null && x.GetBlock() == null)
              return false;
            return !globalSelectedSlots.Contains(x);
          }, x => true);
          destSlots.Add(picked);
          globalSelectedSlots.Add(picked);
        }
      }
      // Stays 0.1 s only if no target was found; otherwise each FlyTo overwrites it, so the final
      // wait uses the last projectile's flight time.
      float animDuration = 0.1f;
      foreach (Slot s in destSlots)
      {
        EffectBase debris = MonoSingleton<PoolManager>.Instance.CornDebrisEffect_Pool.GetObject().Spawn(null, this.RocketStart.transform.position);
        debris.GetComponent<IPainter>().SetColor(this.Id);
        animDuration = debris.GetComponent<FlyAnimation>().FlyTo(s.transform.position, 1f, 1f);
        // The slot explodes when the projectile arrives, and the sound is scheduled 0.1 s earlier.
        s.Invoke("ProcessExplode", animDuration);
        AudioAssistant.ShotForced(Constants.BombCrushSounds[0], animDuration - 0.1f);
      }
      yield return new WaitForSeconds(animDuration);
      // Releases this routine's reservations after the wait, so other instances can target these
      // slots again.
      foreach (Slot s in destSlots)
        globalSelectedSlots.Remove(s);
    }
  }
}
