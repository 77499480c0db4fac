/*
 * A slot marker carrying colour settings; it registers in the field cache, does nothing on
 * Initialize, and reads its chip from the slot.
 */
using UnityEngine;

namespace Match3Engine
{
	public class LizardHole : Immovable 
	{
		public bool plus;
		public int color;
		public int firstColor = -1;
		public bool random;
	
		private void Awake()
		{
			FieldAssistant.main.CacheItem(this);
		}

		private void OnDestroy()
		{
			FieldAssistant.main.RemoveCachedItem(this);
		}

	    public override void Initialize()
	    {
	        
	    }

	    public Chip GetChip()
		{
			return slot.GetChip();
		}
	}
}
