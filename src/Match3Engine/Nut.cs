/*
 * Nut chip that is friable and locked against match and replace while out of the pool, and listed
 * in FieldAssistant.main.allNuts for that time. A hit first offers the nut to the collect logic,
 * which despawns it at once when the collect is accepted. Otherwise it plays a crush animation,
 * leaves its slot and despawns when the animation ends.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
  /*
   * Орех
   */
  public class Nut : ChipBehaviour
  {
    public SpriteRenderer Sr;
    public Sprite[]       sprites;
    public int            LockPower = 0;

    Chip _chip;

    void Awake()
    {
      if(!Sr)
        Sr = GetComponentInChildren<SpriteRenderer>();      
      _chip = GetComponent<Chip>();
      _chip.chipType = "Nut";
    }

    void OnDestroy()
    {
      matching=false;
      FieldAssistant.main.allNuts.Remove(this);
    }

    public override void OnPoolEnter()
    {
      base.OnPoolEnter();

      matching = false;
      _chip.animation.Stop();
      FieldAssistant.main.allNuts.Remove(this);
    }

    public override void OnPoolExit()
    {
      base.OnPoolExit();      
      
      _chip.artRoot.transform.localPosition = Vector3.zero;
      _chip.artRoot.transform.localScale    = Vector3.one;
      _chip.animation.Play("FadeIn");
      _chip.friable     = true;
      _chip.lockMatch   = true;
      _chip.lockReplace = true;
      FieldAssistant.main.allNuts.Add(this);
    }

    public override Chip GetChip(){
      return _chip;
    }

    void ClearChipFunction()
    {
      _chip.lockDestroy = false;

      StartCoroutine(DestroyChipFunction());
    }

    IEnumerator DestroyChipFunction()
    {
      // A set lockDestroy cancels the hit and resets destroing so the chip stays. When entered
      // through ClearChipFunction this never fires, since the flag was just cleared.
      if(_chip.lockDestroy)
      {
        _chip.destroing = false;
        yield break;
      }

      matching = true;
 
      if(SessionAssistant.logic.Collect(new CollectItemData { 
        id = _chip.id, 
        item = transform, 
        bornPos = transform.position
      }))
      {
        matching = false;
        _chip.ParentRemove();
        Despawn();
        yield break;
      }

      yield return StartCoroutine(DestroyChipNowRoutine());      
    }
    
    IEnumerator DestroyChipNowRoutine()
    {
      Animation anim = GetComponent<Animation>();
      _chip.animation.Play("Destroy");

      AudioAssistant.Shot("ChipCrush");

      yield return new WaitForSeconds(0.1f);

      // The slot is freed 0.1 s in while the Destroy animation keeps playing; the object goes back
      // to the pool only after this object's Animation stops.
      matching = false;
      _chip.ParentRemove();

      WaitWhile wait_anim = new WaitWhile(() => { return anim.isPlaying; });
      yield return wait_anim;

      Despawn();
    }
  }
}
