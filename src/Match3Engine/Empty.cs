/*
 * Defines a placeholder chip that locks its slot against swap, destroy, match, gravity and
 * replace, registers itself in the field cache, and refuses destruction by resetting destroing.
 */
using UnityEngine;

namespace Match3Engine
{
  public class Empty : ChipBehaviour
  {
    private Chip chip;

    private void Awake()
    {
      this.chip = this.GetComponent<Chip>();
      this.chip.chipType = "Empty";
      this.chip.lockSwap = true;
      this.chip.lockDestroy = true;
      this.chip.lockMatch = true;
      this.chip.lockGravity = true;
      this.chip.lockReplace = true;
      FieldAssistant.main.CacheItem(this);
    }

    private void OnDestroy()
    {
      FieldAssistant.main.RemoveCachedItem(this);
    }

    public override Chip GetChip()
    {
      return this.chip;
    }

    private void DestroyChipFunction()
    {
      this.chip.destroing = false;
    }
  }
}
