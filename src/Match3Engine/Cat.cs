/*
 * Runs a sealed field creature that holds its slot while locked against swap, match, destroy,
 * replace and gravity. When a match happens nearby, it jumps to a free unlocked slot next to a
 * chip of its target kind and hides the target chips around it. Update drives its own 30 fps
 * sprite animation, with ChangeState choosing the frame group and OnEndFrames chaining to the next
 * state. Each hit through DestroyChipFunction stuns it and costs a life, and at zero lives it
 * leaves its slot and destroys itself. A stun ends once stanMovesCount moves have been spent;
 * jumps are limited to one per instance by _thieveCoroutineRef and are reserved across cats
 * through a shared selected-slot list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  public sealed class Cat : ChipBehaviour
  {
    public SpriteRenderer Sr;
    /// <summary>
    /// Initialize maps behType to the collect target, either a chip id or a chip type.
    /// </summary>
    [Space(5f)]
    public int behType = 1;
    public int livesCount = 1;
    /// <summary>
    /// The number of moves a stun lasts: stunned at 20 moves with a value of 1, it recovers when
    /// MovesCount reaches 19.
    /// </summary>
    public int stanMovesCount = 1;
    public SpriteCollection AnimSprites;
    [SerializeField]
    private string _catAnimSprites;
    private const string BEGIN_STATE = "Begin";
    private const string END_STATE = "End";
    private const string IDLE_STATE = "Idle";
    private const string STAN_STATE = "Stan";
    private const string STAN_OFF_STATE = "StanOff";
    private const string THIEVE_STATE = "Thieve";
    private Sprite[] _frames;
    private Chip _chip;
    private int _frameNum;
    private int _framesCount;
    private float _timeline;
    private bool _animate;
    private bool _loop;
    private string _state = string.Empty;
    private string _nextState = string.Empty;
    private bool _stan;
    /// <summary>
    /// The event count at creation or at the last hit; a hit during that same event is ignored, so
    /// one event cannot cost two lives.
    /// </summary>
    private int _birth;
    private int _stanOnMovesCount;
    private int _collectId = -1;
    private string _collectChipType;
    private int _lastMovesCount;
    public static bool Pause;
    /// <summary>
    /// Non-null while a jump is running, which blocks a second jump from starting.
    /// </summary>
    private Coroutine _thieveCoroutineRef;

    private void Awake()
    {
      if (!(bool) Sr)
        this.Sr = this.GetComponentInChildren<SpriteRenderer>();
      if (this.AnimSprites == null)
        this.AnimSprites = AssetBundlesLoader.Instance.GetBundleAssetByName<SpriteCollection>("uibundle", this._catAnimSprites, true);
      this._chip = this.GetComponent<Chip>();
      this._chip.friable = true;
      this._chip.lockSwap = true;
      this._chip.lockMatch = true;
      this._chip.lockDestroy = true;
      this._chip.lockReplace = true;
      this._chip.lockGravity = true;
      // Nearby matches trigger ProcessMatchNear, which is the only way a jump starts.
      this._chip.onMatchNear = new Func<int, bool>(this.ProcessMatchNear);
      this._birth = SessionAssistant.EventCount;
      FieldAssistant.main.CacheItem(this);
      this.ChangeState("Idle", string.Empty);
    }

    private void OnDestroy()
    {
      FieldAssistant.main.RemoveCachedItem(this);
    }

    private void Update()
    {
      // Runs only when the move count changes while moves remain and the level is not finished, so
      // a stun ends only as moves are spent.
      if (this._lastMovesCount != SessionAssistant.MovesCount && SessionAssistant.MovesCount > 0 && !SessionAssistant.logic.IsFinished)
      {
        if (this._stan && this._stanOnMovesCount - SessionAssistant.MovesCount >= this.stanMovesCount)
        {
          this._stan = false;
          this.ChangeState("Idle", string.Empty);
        }
        this._lastMovesCount = SessionAssistant.MovesCount;
      }
      this.UpdateFrame();
    }

    public override Chip GetChip()
    {
      return this._chip;
    }

    /// <summary>
    /// behType 1 to 6 maps to ids 0 to 5, 7 to id 6, 8 to id 8, and 9 to the "Lizard" chip type;
    /// any other value sets no target, so the cat never finds a slot to jump to.
    /// </summary>
    public void Initialize()
    {
      if (this.behType <= 6)
        this._collectId = this.behType - 1;
      else if (this.behType == 7)
        this._collectId = 6;
      else if (this.behType == 8)
        this._collectId = 8;
      else if (this.behType == 9)
        this._collectChipType = "Lizard";
    }

    /// <summary>
    /// _nextState is always overwritten, but the animation restarts only when the state actually
    /// changes; only Idle and Stan loop.
    /// </summary>
    private void ChangeState(string state, string nextState)
    {
      this._nextState = nextState;
      if (this._state == state)
        return;
      this._state = state;
      this._loop = this._state == "Idle" || this._state == "Stan";
      this._frames = this.AnimSprites.GetSpriteGroup(state).sprites;
      this._framesCount = this._frames.Length;
      this._frameNum = 0;
      this._timeline = 0.0f;
      this._animate = true;
    }

    private void UpdateFrame()
    {
      if (!this._animate)
        return;
      // Frames advance at 30 per second: 0.1 s of play moves the timeline 3 frames.
      this._timeline += Time.deltaTime * 30f;
      if (this._frameNum == (int) this._timeline)
        return;
      this._frameNum = (int) this._timeline;
      if (this._frameNum >= this._framesCount)
      {
        if (this._loop)
        {
          // Wraps by framesCount-1: with 10 frames, a timeline of 10.2 becomes 1.2, so frame 0
          // shows now and frame 1 on the next tick.
          this._timeline -= (float) (this._framesCount - 1);
          this._frameNum = 0;
        }
        else
        {
          // A one-shot state holds its last frame, stops animating, and hands over to OnEndFrames.
          this._frameNum = this._framesCount - 1;
          this._animate = false;
          this.OnEndFrames();
        }
      }
      this.Sr.sprite = this._frames[this._frameNum];
    }

    private void OnEndFrames()
    {
      if (!(this._nextState != string.Empty))
        return;
      this.ChangeState(this._nextState, string.Empty);
    }

    /// <summary>
    /// Always reports the match as handled; a jump starts only when the cat is not stunned and no
    /// jump is already running.
    /// </summary>
    private bool ProcessMatchNear(int nearId)
    {
      if (this._stan)
        return true;
      if (this._thieveCoroutineRef != null)
        return true;
      this._thieveCoroutineRef = this.StartCoroutine(this.ThieveChipsRoutine());
      return true;
    }

    private IEnumerator ThieveChipsRoutine()
    {
      // The jump waits through Utils.WaitFor on SessionAssistant.main.CanIWait, then gives up if
      // no moves remain.
      yield return this.StartCoroutine(Utils.WaitFor(new Func<bool>(SessionAssistant.main.CanIWait), 0.2f));
      if (SessionAssistant.MovesCount <= 0)
      {
        this._thieveCoroutineRef = null;
      }
      else
      {
        List<Slot> globalSelSlots = SessionAssistant.GetSelectedSlots(typeof (Cat));
        Slot slot = this.FindSlotsForNextAction(globalSelSlots);
        if (slot == null)
        {
          this._thieveCoroutineRef = null;
        }
        else
        {
          // Reserves the target and raises the session animate and matching counters; each exit
          // path below lowers both counters and clears the reservation.
          globalSelSlots.Add(slot);
          SessionAssistant.main.animate++;
          SessionAssistant.main.matching++;
          this._chip.animation.Play("FadeOut");
          yield return new WaitWhile(() => this._chip.animation.isPlaying);
          // If the target chip became non-replaceable during the fade-out, the cat fades back in
          // where it was.
          if (slot.GetChip() != null && slot.GetChip().lockReplace)
          {
            this._chip.animation.Play("FadeIn");
            yield return new WaitWhile(() => this._chip.animation.isPlaying);
            SessionAssistant.main.animate--;
            SessionAssistant.main.matching--;
            globalSelSlots.Remove(slot);
            this._thieveCoroutineRef = null;
          }
          else
          {
            // Moving the cat means restoring gravity on the old slot, hiding the target's chip,
            // disabling gravity on the target, placing the cat there, and reshading.
            Slot parentSlot = this._chip.parentSlot.slot;
            parentSlot.gravity = true;
            this._chip.ParentRemove();
            if (slot.GetChip() != null)
              slot.GetChip().HideChip();
            slot.gravity = false;
            slot.SetChip(this._chip);
            this.transform.position = slot.transform.position;
            SlotGravity.Reshading();
            this._chip.animation.Play("FadeIn");
            yield return new WaitWhile(() => this._chip.animation.isPlaying);
            this.ChangeState("Thieve", "Idle");
            // Thieve is one-shot with Idle queued next, so this wait ends when its frames run out.
            yield return new WaitWhile(() => this._state == "Thieve");
            this.CollectNearChips(slot);
            SessionAssistant.main.animate--;
            SessionAssistant.main.matching--;
            globalSelSlots.Remove(slot);
            this._thieveCoroutineRef = null;
          }
        }
      }
    }

    /// <summary>
    /// Scans allSlots for an unlocked slot that does not hold a target or non-replaceable chip but
    /// is next to an unlocked target chip. The loop stops at the first hit, so the candidate list
    /// never holds more than one slot, and the result is null when that slot is already reserved.
    /// </summary>
    private Slot FindSlotsForNextAction(List<Slot> exceptList)
    {
      List<Slot> slotList = new List<Slot>();
      if (this._collectId != -1)
      {
        foreach (Slot allSlot in FieldAssistant.main.allSlots)
        {
          if (!FieldAssistant.main.IsSlotLocked(allSlot, true))
          {
            if (allSlot.GetChip() != null && (allSlot.GetChip().id == this._collectId || allSlot.GetChip().lockReplace))
              continue;
            if (!(FieldAssistant.main.GetSlotAround(allSlot, x =>
            {
              if (x.GetChip() != null && x.GetChip().id == this._collectId)
                return !FieldAssistant.main.IsSlotLocked(x, false);
              return false;
            }) == null))
            {
              slotList.Add(allSlot);
              break;
            }
          }
        }
      }
      else if (!string.IsNullOrEmpty(this._collectChipType))
      {
        foreach (Slot allSlot in FieldAssistant.main.allSlots)
        {
          if (!FieldAssistant.main.IsSlotLocked(allSlot, true))
          {
            if (allSlot.GetChip() != null && (allSlot.GetChip().chipType == this._collectChipType || allSlot.GetChip().lockReplace))
              continue;
            if (!(FieldAssistant.main.GetSlotAround(allSlot, x =>
            {
              if (x.GetChip() != null && x.GetChip().chipType == this._collectChipType)
                return !FieldAssistant.main.IsSlotLocked(x, false);
              return false;
            }) == null))
            {
              slotList.Add(allSlot);
              break;
            }
          }
        }
      }
      if (exceptList.Count > 0 && slotList.Count > 0)
      {
        for (int index = slotList.Count - 1; index >= 0; --index)
        {
          if (exceptList.Contains(slotList[index]))
            slotList.RemoveAt(index);
        }
      }
      if (slotList.Count > 0)
        return slotList[UnityEngine.Random.Range(0, slotList.Count)];
      return null;
    }

    /// <summary>
    /// Hides every unlocked chip of the target kind around the cat's new slot.
    /// </summary>
    private void CollectNearChips(Slot slot)
    {
      if (this._collectId != -1)
        FieldAssistant.main.ApplySlotsAround(slot, x =>
        {
          if (x.GetChip() == null || x.GetChip().id != this._collectId || FieldAssistant.main.IsSlotLocked(x, false))
            return;
          x.GetChip().HideChip();
        });
      else if (!string.IsNullOrEmpty(this._collectChipType))
        FieldAssistant.main.ApplySlotsAround(slot, x =>
        {
          if (x.GetChip() == null || x.GetChip().chipType != this._collectChipType || FieldAssistant.main.IsSlotLocked(x, false))
            return;
          x.GetChip().HideChip();
        });
    }

    /// <summary>
    /// Resetting both flags keeps the normal destroy path from removing the cat. Nothing else
    /// happens when no lives remain or the hit falls in the same event as _birth.
    /// </summary>
    private IEnumerator DestroyChipFunction()
    {
      this._chip.destroing = false;
      this._chip.collapseToPowerup = false;
      if (this._birth != SessionAssistant.EventCount && this.livesCount > 0)
      {
        this._birth = SessionAssistant.EventCount;
        this.ChangeState("Stan", string.Empty);
        AudioAssistant.Shot("ChipCrush");
        this._stan = true;
        this._stanOnMovesCount = SessionAssistant.MovesCount;
        --this.livesCount;
        // The last life triggers removal: the slot regains gravity and the board reshades before
        // the fade-out and Destroy.
        if (this.livesCount == 0)
        {
          this._chip.destroing = true;
          this._chip.parentSlot.slot.gravity = true;
          this._chip.ParentRemove();
          SlotGravity.Reshading();
          this._chip.animation.Play("FadeOut");
          yield return new WaitWhile(() => this._chip.animation.isPlaying);
          UnityEngine.Object.Destroy(this.gameObject);
        }
      }
    }
  }
}
