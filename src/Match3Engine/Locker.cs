/*
 * Shows a locker's strength with two sprites: the vertical one at power 1 or more, and the
 * horizontal one too at 2 or more. Crush spawns a pooled effect and plays a sound at the locker.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Locker : MonoBehaviour
	{
		public int power;
		public SpriteRenderer SrVert;
		public SpriteRenderer SrHor;

		public void SetPower(int power)
		{
			// Negative power is stored as 0, which hides both sprites.
			this.power = Mathf.Max(0, power);

			SrHor.enabled = this.power > 1;
			SrVert.enabled = this.power > 0;
		}

		public void Crush()
		{
			PoolManager.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
			AudioAssistant.Shot("RopeCrush");
		}
	}
}
