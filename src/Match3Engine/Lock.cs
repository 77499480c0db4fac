/*
 * Holds the chip in its slot for `power` hits. Initialize with positive power saves the slot's
 * gravity and the chip's swap, destroy, gravity and replace flags, locks them all, and reshades
 * gravity. Each hit runs TryDestroyFunction: it lowers power, writes it to the lockchip grid and
 * plays a crush. At zero it restores the saved flags, reshades, detaches from the slot and
 * destroys itself. Matches inside, explosions and clears always count; a nearby match counts only
 * for a friable chip.
 */
using UnityEngine;
using System.Collections;

namespace Match3Engine
{
	public class Lock : ChipBehaviour
	{
		public int power;

		public Slot slot;

		protected Locker _locker;

		protected bool _defSlotGravity;
		protected bool _defChipLockSwap;
		protected bool _defChipLockDestroy;
		protected bool _defChipLockGravity;
		protected bool _defChipLockReplace;

		private void Awake()
		{
			_locker = GetComponent<Locker>();
			FieldAssistant.main.CacheItem(this);
		}

		private void OnDestroy()
		{
			FieldAssistant.main.RemoveCachedItem(this);
		}

        public override Chip GetChip()
        {
            return slot.GetChip();
        }
                
		public void Initialize()
		{
			if (power > 0)
			{
				SetLockPower(power);
				_defSlotGravity = slot.gravity;
				slot.gravity = false;
				// Positive power requires a chip in the slot, because the chip is used here
				// without a null check.
				var chip = GetChip();
				_defChipLockSwap = chip.lockSwap;
				_defChipLockDestroy = chip.lockDestroy;
				_defChipLockGravity = chip.lockGravity;
				_defChipLockReplace = chip.lockReplace;
				chip.lockSwap = true;
				chip.lockDestroy = true;
				chip.lockGravity = true;
				chip.lockReplace = true;
				// Reshading runs after the slot's gravity is turned off.
				SlotGravity.Reshading();
			}
		}

		public void SetLockPower(int power)
		{
			this.power = Mathf.Max(0, power);
			_locker.SetPower(this.power);
		}

		public bool ProcessMatchIn()
		{
			StartCoroutine(TryDestroyFunction());
			return true;
		}

        public bool ProcessExplodeIn()
        {
			StartCoroutine(TryDestroyFunction());

			return true;
		}

        public bool ProcessMatchNear(int nearId)
        {
            if (GetChip() && GetChip().friable)
			{
				StartCoroutine(TryDestroyFunction());
                return true;
			}
            return false;
		}

		public bool ProcessClear()
		{
			// Setting power to 1 lets the next decrement reach zero, so a clear removes the lock
			// at any strength.
			power = 1;
			StartCoroutine(TryDestroyFunction());
			return true;
		}

		private IEnumerator TryDestroyFunction()
		{
            // A lock already at 0 ignores further hits. For power 2, the first hit leaves 1,
            // writes 1 to the grid, crushes and stops; the second hit reaches 0 and removes the
            // lock.
            if (power > 0)
            {
                SetLockPower(power - 1);
            }
            else
			{
				yield break;
			}

            FieldAssistant.main.field.lockchip[slot.x, slot.y] = power;
            
			_locker.Crush();

			if (power > 0)
				yield break;

            if (power == 0)
			{
				// The values saved in Initialize are put back; the chip is checked because the
				// slot may have lost it since then.
				slot.gravity = _defSlotGravity;				
				var chip = GetChip();
				if (chip)
				{
					chip.lockSwap = _defChipLockSwap;
					chip.lockDestroy = _defChipLockDestroy;
					chip.lockGravity = _defChipLockGravity;
					chip.lockReplace = _defChipLockReplace;
				}
				SlotGravity.Reshading();
				// The lock is detached from the slot before its object is destroyed.
				slot.SetLock(null);
				Destroy(gameObject);
			}
		}
	}
}
