/*
 * Collectible lizard chip with a frame animation driven by hand in Update, registered in the field
 * cache while it is out of the pool. Hiding is delegated to LizardMiniLogic, and a clear hit hands
 * the lizard to the collect logic, which despawns it when the collect is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  public class Lizard : ChipBehaviour
  {
    public SpriteRenderer Sr;
    public Sprite[]       sprites;
    public Sprite[]       frames;

    Chip  chip;
    int   _frameNum;
    int   _framesCount;
    float _timeline;
    bool _animate;

    void Awake()
    {
      if(!Sr)
        Sr = GetComponentInChildren<SpriteRenderer>();

      _framesCount = frames.Length;
      chip = GetComponent<Chip>();
      chip.chipType = "Lizard";
      chip.onHide = new Func<bool>(OnHideChip);
    }

    void OnDestroy()
    {
      matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }

    void Update()
    {
      if(_animate)
      {
        // Frames advance at 30 per second of game time, and the sprite changes only when the whole
        // frame index changes. On overflow the timeline drops by framesCount - 1, so with 8 frames
        // a timeline of 8.3 becomes 1.3, frame 0 is shown once and frame 1 follows next.
        _timeline += Time.deltaTime * 30;
        if(_frameNum == (int)_timeline) return;

        _frameNum = (int)_timeline;
        if(_frameNum >= _framesCount)
        {
          _timeline -= _framesCount - 1;
          _frameNum = 0;
        }

        Sr.sprite = frames[_frameNum];
      }
    }

    public override void OnPoolEnter()
    {
      base.OnPoolEnter();

      matching = false;
      chip.animation.Stop();
      StopAllCoroutines();
      FieldAssistant.main.RemoveCachedItem(this);
    }

    public override void OnPoolExit()
    {
      base.OnPoolExit();
      
      // Only lockReplace is set here, and the art root is put back to the chip's origin and unit
      // scale before the fade-in plays.
      chip.lockReplace = true;
      chip.artRoot.transform.localPosition = Vector3.zero;
      chip.artRoot.transform.localScale    = Vector3.one;
      chip.animation.Play("FadeIn");
      FieldAssistant.main.CacheItem(this);
    }

    public override Chip GetChip(){
      return chip;
    }

    public void PlayAnim() {
      _animate = true;
    }
      
    public void StopAnim() {
      _animate = false;
    }

    bool OnHideChip()
    {
      SessionAssistant.logic.GetMiniLogic<LizardMiniLogic>().HideLizard(this);
      return true;
    }
    
    void ClearChipFunction()
    {
      StartCoroutine(DestroyChipFunction());
    }

    IEnumerator DestroyChipFunction()
    {
      matching = true;
      // The collect id is the fixed value 15, not the chip id. On acceptance collapseToPowerup is
      // cleared and the lizard leaves its slot and returns to the pool; otherwise it stays on the
      // field with matching reset.
      if(SessionAssistant.logic.Collect(new CollectItemData { 
        id = 15,
        item = transform, 
        bornPos = transform.position
      }))
      {
        AudioAssistant.Shot("JamBottom");
        chip.collapseToPowerup = false;
        matching = false;
        chip.ParentRemove();
        Despawn();
        yield break;
      }

      Debug.Log("<color=red>Error - Not Collect Lizard!</color>");
      matching = false;
    }
  }
}
