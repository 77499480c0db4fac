/*
 * Base for field objects bound to one slot, each supplying Initialize.
 */
using UnityEngine;

namespace Match3Engine
{
	public abstract class Immovable : MonoBehaviour 
	{
		public Slot slot;

	    public abstract void Initialize();
    }
}
