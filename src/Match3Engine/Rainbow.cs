/*
 * Rainbow powerup that, when set off, strikes every eligible chip sharing one id.
 * DestroyChipFunction takes the id from the chip in the rainbow's previous slot and passes it
 * through ActivateForChip to ActivateForChipsById, which starts the routine. The routine frees the
 * rainbow's slot and locks the target chips against matching. It then draws lightning to each
 * target in turn, ordered by direction, and collects energy and an item. After the lightning life
 * time it restores the match locks and runs ProcessMatch on all targets and the rainbow's own
 * slot. While out of the pool the rainbow is listed in allRainbows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  public class Rainbow : ChipBehaviour
  {
    public SpriteRenderer Sr;

    int _actId;
    int birth;

    public float LightningBornDelay = 0.1f;
    public float LightningLifeTime  = 1;
    public Color LightningColor     = Color.white;

    Chip _chip;

    void Awake()
    {
      if(!Sr)
        Sr = GetComponentInChildren<SpriteRenderer>();

      _chip = GetComponent<Chip>();

      _chip.powerup = Chip.PowerupType.Rainbow;
    }

    void OnDestroy(){
      matching = false;
      FieldAssistant.main.allRainbows.Remove(this);
    }

    public override Chip GetChip(){
      return _chip;
    }

    public override void OnPoolEnter()
    {
      base.OnPoolEnter();
      StopAllCoroutines();

      matching = false;
      _chip.animation.Stop();
      FieldAssistant.main.allRainbows.Remove(this);
    }

    public override void OnPoolExit()
    {
      base.OnPoolExit();
      
      // Recording the event counter lets ActivateForChip refuse to fire in the same event the
      // rainbow appeared in.
      birth = SessionAssistant.EventCount;

      _chip.lockMatch   = true;
      _chip.lockReplace = true;
      _chip.lockDestroy = true;
      _chip.animation.Play("Appear");
      _chip.animation.PlayQueued("Idle");

      FieldAssistant.main.allRainbows.Add(this);
    }

    public void ActivateForChip(Chip other)
    { 
      // Any failed guard resets destroing, so the rainbow stays. To fire, it must be destroyable
      // and older than the current event, and the other chip must sit in a slot and not be a
      // bonus.
      if(!_chip.lockDestroy)
        if(birth != SessionAssistant.EventCount)
          if(other && other.parentSlot)
            if(!other.bonus)
              ActivateForChipsById(other.id);
            else
              _chip.destroing = false;
          else
            _chip.destroing = false;
        else
          _chip.destroing = false;
      else
        _chip.destroing = false;
    }

    public void ActivateForChipsById(int id)
    {
      _actId = id;
      _chip.destroing = true;
      StartCoroutine(ActivateForChipsRoutine());
    }


    IEnumerator ActivateForChipsRoutine()
    {
      // A rainbow without a slot cannot pick targets and simply returns to the pool.
      if(_chip.parentSlot == null)
      {
        Despawn();
        yield break;
      }

      Slot s = _chip.parentSlot.slot;
      // Setting waitChip on its own slot keeps that slot out of the target filter below; the slot
      // is processed only at the end.
      s.waitChip = true;
      matching = true;
      _chip.ParentRemove();

      int sx = s.x;
      int sy = s.y;

      WaitForSeconds wait_sound = new WaitForSeconds(0.5f);
      WaitForSeconds wait_fade  = new WaitForSeconds(LightningLifeTime - 0.5f);
      WaitForSeconds wait_born  = new WaitForSeconds(LightningBornDelay);
      // Iterating a copy keeps the loop unaffected by changes to allChips while the routine waits.
      // Each target's previous lockMatch is stored so it can be restored later.
      Chip[] allChips       = FieldAssistant.main.allChips.ToArray();
      Dictionary<Chip, bool> matchChips = new Dictionary<Chip, bool>();
      List<Slot> slotList   = new List<Slot>();
      List<EffectBase> defeatList = new List<EffectBase>();
      Dictionary<Chip, string> prevAnims = new Dictionary<Chip, string>();

      foreach (Chip c in allChips)
        if(c.id == _actId)
          if(c.parentSlot)
            if(c.parentSlot.slot)
              if(!c.parentSlot.slot.waitChip)
                if(!c.parentSlot.slot.GetBlock())
                  if(!c.parentSlot.slot.GetHoney())
                  {
                    slotList.Add(c.parentSlot.slot);
                    matchChips.Add(c, c.lockMatch);
                    c.lockMatch = true;
                  }

      // Vector2.Angle is unsigned, 0 to 180, and the order is descending, so slots straight below
      // come first, straight above last, and left and right mirrors tie. A slot at (0,-2) relative
      // has 180 and one at (1,0) has 90, so the lower one is hit first. The int cast makes angles
      // less than one degree apart compare equal.
      slotList.Sort((Slot a, Slot b) => { return (int)(Vector2.Angle(Vector2.up, new Vector2(b.x - sx, b.y - sy)) -
                                                       Vector2.Angle(Vector2.up, new Vector2(a.x - sx, a.y - sy))); });
      foreach (Slot slot in slotList)
      {
        defeatList.Add(PoolManager.Instance.RainbowChipsDefeatEffect_Pool.GetObject().Spawn(null, slot.transform.position));
        Animation anim = slot.GetChip() ? slot.GetChip().animation : null;
        if(anim)
        {
          // Only the first animation name seen per chip is kept, or null when nothing was playing,
          // for restoring after the strike.
          if(!prevAnims.ContainsKey(slot.GetChip()))
            prevAnims.Add(slot.GetChip(), anim.isPlaying ? Utils.GetCurrAnimationName(anim) : null);
          anim.Play("Defeat");
        }
        AudioAssistant.Shot("TileCharge");
        SmoothLightning lightning = PoolManager.Instance.RainbowLightning_Pool.GetObject().Spawn(null, transform.position, slot.transform.position);
        if(!lightning) continue;
        lightning.Invoke("FadeOut", LightningLifeTime);
        // Each target adds LightningBornDelay, so with the default 0.1 s five targets take 0.5 s
        // before the crush effect.
        yield return wait_born;
      }

      PoolManager.Instance.RainbowCrushEffect_Pool.GetObject().Spawn(null, transform.position);

      SessionAssistant.logic.CollectEnergy(1, this);
      SessionAssistant.logic.Collect(new CollectItemData { 
        id = 25,
        bornPos = transform.position,
        item = transform,
        simple = true
      });

      yield return wait_sound;
      AudioAssistant.Shot("RainbowCrush");

      // The fade wait is LightningLifeTime minus the 0.5 s already waited, so with the default
      // life of 1 the matches run about 1 s after the last lightning spawned.
      yield return wait_fade;
      
      // The rainbow's own slot joins the list only here, after the targets were chosen, so it is
      // processed together with them.
      slotList.Add(s);
      foreach (EffectBase lightning in defeatList)
        lightning.Despawn();

      // Match locks are restored before ProcessMatch so targets react with their usual setting;
      // chips destroyed in the meantime are skipped.
      foreach (var c in matchChips)
        if(c.Key != null)
          c.Key.lockMatch = c.Value;

      for (int i = 0; i < slotList.Count; i++)
        slotList[i].ProcessMatch(true, false);

      foreach (var el in prevAnims)
      {
        // Chips already being destroyed keep their current animation; the rest return to what they
        // played before, or stop.
        if(el.Key && !el.Key.destroing)
        {
          if(string.IsNullOrEmpty(el.Value))
            el.Key.GetComponent<Animation>().Stop();
          else
            el.Key.GetComponent<Animation>().Play(el.Value);
        }
      }
      s.waitChip = false;
      matching = false;
      Despawn();
    }

    /*
     * Активирует чипы, которые были на клетке до того,
     * как чип-радуга оказался в своей цепочке совпадения
     */
    void DestroyChipFunction()
    {
      // The target id comes from the chip now in the rainbow's previous slot; without a previous
      // slot the rainbow is not destroyed.
      if(_chip.prevSlot)
        ActivateForChip(_chip.prevSlot.GetChip());
      else
        _chip.destroing = false;
    }
  }
}
