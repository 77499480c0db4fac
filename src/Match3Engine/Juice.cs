using System;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
  public class Juice : ChipBehaviour
  {
    public SpriteRenderer Sr;
    public Sprite[]       sprites;    
    Chip _chip;

    /// <summary>
    /// Starts at -1 so the first movement is always checked against a collector.
    /// </summary>
    int _prevMovementId = -1;

    void Awake()
    {
      if(!Sr)
        Sr = GetComponentInChildren<SpriteRenderer>();
      _chip = GetComponent<Chip>();
      _chip.chipType = "Juice";

      _chip.onHide = new Func<bool>(OnHideChip);
    }

    void OnDestroy()
    {
      matching = false;
      FieldAssistant.main.allJuices.Remove(this);
    }

    void Update()
    {
      // collect
      if(_chip.movementID != _prevMovementId)
        if(_chip.parentSlot && !_chip.lockGravity && !_chip.swappingAnim)
          if(_chip.parentSlot.slot && _chip.parentSlot.slot.GetCollector())
          {
            // The movement id is stored before the coroutine starts, so later frames don't start
            // it again for the same move.
            _prevMovementId = _chip.movementID;
            StartCoroutine(CollectChipFunction());
          }
    }

    public override void OnPoolEnter()
    {
      base.OnPoolEnter();

      // Pooled juice must leave the global list and stop its coroutines, or a pending collection
      // could act on a reused object.
      matching = false;
      _chip.animation.Stop();
      StopAllCoroutines();
      FieldAssistant.main.allJuices.Remove(this);
    }

    public override void OnPoolExit()
    {
      base.OnPoolExit();

      // Juice can't be destroyed, matched or replaced on the board; it leaves only through a
      // collector.
      _chip.lockDestroy = true;
      _chip.lockMatch = true;
      _chip.lockReplace = true;
      _chip.bonus       = true;
      _chip.artRoot.transform.localPosition = Vector3.zero;
      _chip.artRoot.transform.localScale    = Vector3.one;
      _chip.animation.Play("FadeIn");
      // The juice joins the global list every time it leaves the pool, and leaves it again on pool
      // entry or destroy.
      FieldAssistant.main.allJuices.Add(this);
    }

    public override Chip GetChip(){
      return _chip;
    }

    /*
     * Функция запускается аниматором (событие DestroyChip в анимации Destroy_Simple).
     * 
     * Если была совершена простая реакция на этот Chip, то ParentRemove был вызван немедленно,
     * destroing = false предотвратит повторный вызов Slot.OnChipAnimDestroy, который вызвал бы ошибку.
     * 
     * Если вместо событий используется IEnumerator-функция, то анимацию для таких Chip'ов получится замедлить.
     * 
     */
    public void DestroyChipFunction(){
      _chip.destroing = false;
    }

    /*
     * Функция проверяет, стоит ли под данным джемом ловушка
     * 
     */
    IEnumerator CollectChipFunction()
    {
      matching = true;
      // The wait lets the landing finish before collecting.
      yield return new WaitForSeconds(.2f);

      if(SessionAssistant.logic.Collect(new CollectItemData { 
        id = _chip.id, 
        item = transform, 
        bornPos = transform.position
      }))
      {
        AudioAssistant.Shot("JamBottom");
        matching = false;
        _chip.ParentRemove();
        Despawn();
        yield break;
      }

      // When the goal rejects the item, the juice stays on the board and the check runs again
      // after its next move.
      matching = false;
    }

    /*
     * Функция прячет временно прячет чип перед генерацией
     */
    bool OnHideChip()
    {
      SessionAssistant.logic.GetMiniLogic<JuiceMiniLogic>().HideJuice(this);
      // True tells the caller the juice logic handles hiding it.
      return true;
    }
  }
}
