/*
 * A block of width by height slots, anchored at its slot and covering x to x+width-1 and y down to
 * y-height+1. Initialize sizes a saved-state array, and SetBlockArea stores each covered slot's
 * gravity and chip locks, then locks them and points the slot at this block. TryCrush ignores a
 * repeat call within the same event unless forced. It lowers the level and writes it to the blocks
 * grid at the anchor. At zero, ResetBlockArea puts the saved state back and the block is
 * destroyed; otherwise it animates and takes the lower sprite.
 */
using UnityEngine;

namespace Match3Engine
{
	public class MultiBlock : Block
	{
		public int width;
		public int height;

		/// <summary>
		/// One entry per covered cell, filled by SetBlockArea and read back by ResetBlockArea with
		/// the same index.
		/// </summary>
		private ChipDefData[] _defData;

		private struct ChipDefData
		{
			public bool swapChipLock;
			public bool matchChipLock;
			public bool gravityChipLock;
			public bool replaceChipLock;

            public bool gravitySlotLock;
		}

		public override void Initialize()
		{
			_birth = SessionAssistant.EventCount;
			// There is no bounds check, so level must lie between 1 and the sprite count.
			_sr.sprite = sprites[level - 1];

			// The array must exist before SetBlockArea writes into it.
			_defData = new ChipDefData[GetArea()];
			SetBlockArea();
		}

		public override void TryCrush(bool force = false)
		{
			// _birth holds the event count of the last hit, so a second hit in the same event is
			// ignored unless forced.
			if (_birth == SessionAssistant.EventCount && !force) return;
			_birth = SessionAssistant.EventCount;
			MonoSingleton<PoolManager>.Instance.BlockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
			AudioAssistant.Shot("BlockCrush");

			// Only the anchor slot's cell in the blocks grid carries the level.
			FieldAssistant.main.field.blocks[slot.x, slot.y] = --level;

			if (level == 0)
            {
                ResetBlockArea();
                SlotGravity.Reshading();
				Destroy(gameObject);
			}
            else
            {
				_animation.Play("Destroy");
				_sr.sprite = sprites[level - 1];
			}
		}

		public int GetArea()
		{
			return width * height;
		}

		private void SetBlockArea()
		{
			for (int i = 0; i < width; ++i)
			{
				for (int j = 0; j < height; ++j)
				{
					var s = FieldAssistant.main.GetSlot(slot.x + i, slot.y - j);
					// A missing slot is skipped, and its entry keeps default false values.
					if (!s) continue;

					// Column-major index: with width 2 and height 3, cell i=1, j=2 maps to 5, the
					// last of 6 entries.
					var index = i * height + j;
					_defData[index] = new ChipDefData
					{
                        gravitySlotLock = s.gravity,
                    };

                    s.gravity = false;
					s.SetBlock(this);
                    var c = s.GetChip();

					if (c)
                    {
						_defData[index].gravityChipLock = c.lockGravity;
						_defData[index].matchChipLock = c.lockMatch;
						_defData[index].replaceChipLock = c.lockReplace;
						_defData[index].swapChipLock = c.lockSwap;

						c.lockGravity = true;
						c.lockMatch = true;
						c.lockReplace = true;
						c.lockSwap = true;
					}
				}
			}
		}

		private void ResetBlockArea()
		{
			for (int i = 0; i < width; ++i)
			{
				for (int j = 0; j < height; ++j)
				{
					var s = FieldAssistant.main.GetSlot(slot.x + i, slot.y - j);
					if (!s)
						continue;

					// The same index formula as SetBlockArea, so each slot gets back its own saved
					// values.
					var dData = _defData[i * height + j];
					s.gravity = dData.gravitySlotLock;
					s.SetBlock(null);
                    var c = s.GetChip();

					if (c)
					{
						c.lockGravity = dData.gravityChipLock;
						c.lockMatch = dData.matchChipLock;
						c.lockReplace = dData.replaceChipLock;
						c.lockSwap = dData.swapChipLock;
					}
				}
			}
		}
    }
}
