/*
 * A block with levels that lose one per hit. An explosion always hits; a nearby match hits only at
 * level 1 or below. TryCrush ignores a stone already at zero and a repeat hit within the same
 * event, lowers the level and writes it to the blocks grid. At zero it reopens the slot's gravity
 * and is destroyed after its Destroy animation; otherwise it changes sprite.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Stone : Block
	{
		public override bool ProcessExplodeIn()
		{
			TryCrush();
			return true;
		}

		public override bool ProcessMatchNear(int nearId)
        {
			// Above level 1, a nearby match leaves the stone untouched and returns false.
			if (level > 1) 
				return false;

			TryCrush();
			return true;
		}

		public override void TryCrush(bool force = false)
        {
			if (level <= 0)
				return;

			if (_birth == SessionAssistant.EventCount)
			{
				return;
			}

			_birth = SessionAssistant.EventCount;
			MonoSingleton<PoolManager>.Instance.StoneCrushEffect_Pool.GetObject().Spawn(null, transform.position);
			AudioAssistant.Shot("BlockCrush");
			FieldAssistant.main.field.blocks[slot.x, slot.y] = --level;

			if (level == 0)
			{
				slot.gravity = true;
				SlotGravity.Reshading();
				Animation anim = GetComponent<Animation>();
				anim.Play("Destroy");
				AnimationState state = anim["Destroy"];
				// The destroy is delayed by the clip length so the Destroy animation can finish
				// first.
				Destroy(gameObject, state.length);
            }
			else
			{
				// The sprite index is level minus 1, and a level beyond the array keeps the
				// current sprite.
				if (level - 1 < sprites.Length)
					_sr.sprite = sprites[level - 1];
			}
		}
	}
}
