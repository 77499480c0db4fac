/*
 * Covers a chip with a breakable layer that locks the chip against swapping, destruction and
 * replacement until the layer's power wears down to zero. SetChip parents the shell to the chip
 * and calls Initialize, which saves the chip's lock flags before forcing them on. Each hit goes
 * through TryDestroyFunction, whether from a match, an explosion, a nearby match on a friable
 * chip, or a clear. That method removes at most one power per event count and, at zero, restores
 * the saved flags and destroys the shell.
 */
namespace Match3Engine
{
	using UnityEngine;
	using System.Collections;

	public class Shell : MonoBehaviour
	{
		public 		string 			CrushSoundName;
		public 		Sprite[] 		sprites;
		public 	 	int 			power;
		public 		bool 			blocker;
		protected 	SpriteRenderer 	_sr;
		protected 	Chip 			_chip;
		protected 	int 			_birth;
		protected 	bool 			_defChipLockSwap, _defChipLockDestroy, _defChipLockReplace;

		private void Awake()
		{
			FieldAssistant.main.CacheItem(this);
      		_sr = GetComponent<SpriteRenderer>();
			_birth = SessionAssistant.EventCount;
		}

		private void OnDestroy()
		{
			FieldAssistant.main.RemoveCachedItem(this);
		}

		public virtual void Initialize()
		{
			if (!_chip) return;

			_defChipLockDestroy = _chip.lockDestroy;
			_defChipLockSwap = _chip.lockSwap;
			_defChipLockReplace = _chip.lockReplace;
			
			_chip.lockDestroy = true;
			_chip.lockSwap = true;
			_chip.lockReplace = true;
		}

		public virtual void SetChip (Chip chip)
		{
			_chip = chip;
		
			if (chip.shellRoot != null)
				transform.SetParent(chip.shellRoot, false);
			else
				transform.SetParent(chip.transform, false);

			Initialize ();
		}

		public virtual Chip GetChip()
		{
			return _chip;
		}

		public virtual void SetPower (int power)
		{	
			this.power = Mathf.Max(0, power);

			// Power 1 shows sprites[0]; at zero the sprite stays as it was.
			if (this.power > 0)
				_sr.sprite = sprites[this.power - 1];
		}

		public virtual bool ProcessMatchIn ()
		{
			StartCoroutine(TryDestroyFunction ());
			
			return true;
		}

		public virtual bool ProcessExplodeIn()
		{
			StartCoroutine (TryDestroyFunction ());
			
			return true;
		}

		public virtual bool ProcessMatchNear(int nearId)
		{
			if (GetChip() && GetChip().friable)
			{
				StartCoroutine(TryDestroyFunction ());
				return true;
			}

			return false;
		}

		public virtual bool ProcessClear ()
		{
			// Forcing power to 1 makes the next accepted hit the last one.
			power = 1;
			StartCoroutine (TryDestroyFunction ());
			
			return true;
		}

		protected virtual IEnumerator TryDestroyFunction ()
		{
			// Hits during the same event count as the shell's creation or its last hit are
			// ignored, so one event wears off at most one power.
			if (_birth == SessionAssistant.EventCount || power <= 0) yield break;
				
			_birth = SessionAssistant.EventCount;

			SetPower (power - 1);
			PoolManager.Instance.IceCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Shot(CrushSoundName);
			
			if (power == 0)
			{
				_chip.lockDestroy = _defChipLockDestroy;
				_chip.lockSwap = _defChipLockSwap;
				_chip.lockReplace = _defChipLockReplace;
					
				if (_chip.shell == this)
					_chip.shell = null;
				
				Object.Destroy(gameObject);
			}
		}
	}
}
