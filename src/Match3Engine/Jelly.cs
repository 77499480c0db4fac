/*
 * A layered slot cover whose level picks its sprite and is mirrored in the field's jellies grid.
 * Every hit runs JellyCrush. At level 1 it plays Destroy, waits, then zeroes the grid and destroys
 * the object. Above level 1 it drops one level and updates the sprite and the grid.
 */
using UnityEngine;
using System.Collections;

namespace Match3Engine
{
	public class Jelly : Immovable
	{
		public int level = 1;

		public Sprite[] sprites;

		private SpriteRenderer sr;

		private void Awake()
		{
			sr = GetComponent<SpriteRenderer>();
            FieldAssistant.main.CacheItem(this);
        }

        private void OnDestroy()
		{
			FieldAssistant.main.RemoveCachedItem(this);
		}

		public override void Initialize()
        {
			// The sprite index is level minus 1, so level 3 uses sprites[2]; a level beyond the
			// array keeps the current sprite.
			if (level - 1 < sprites.Length)
				sr.sprite = sprites[level - 1];
		}

		public bool ProcessMatchIn()
		{
			StartCoroutine(JellyCrush());
			return false;
		}

        public bool ProcessExplodeIn()
        {
	        StartCoroutine(JellyCrush());

	        // The result is true only when the photo grid is positive at this slot.
	        return FieldAssistant.main.field.photo[slot.x, slot.y] > 0;
		}

		public bool ProcessClear()
		{
			// Forcing level 1 makes a single clear remove the jelly whatever its level.
			level = 1;
			StartCoroutine(JellyCrush());
			return false;
		}

		private IEnumerator JellyCrush()
		{
			// Effect pool 0 is used for the final layer, pool 1 for any outer layer.
			int id = level == 1 ? 0 : 1;
			MonoSingleton<PoolManager>.Instance.GrassCrushEffect_Pools[id].GetObject().Spawn(null, transform.position);
			AudioAssistant.Shot("GrassCrush");
			if (level == 1)
			{
				var anim = GetComponent<Animation>();
				anim.Play("Destroy");
				var wait = new WaitWhile(() => anim.isPlaying);
				yield return wait;
				// The grid is only zeroed after the Destroy animation has finished.
				FieldAssistant.main.field.jellies[slot.x, slot.y] = 0;
				Destroy(gameObject);
			}
			else
			{
				level--;
				if (level - 1 < sprites.Length)
					sr.sprite = sprites[level - 1];
				FieldAssistant.main.field.jellies[slot.x, slot.y] = level;
			}
		}
	}
}
