/*
 * An immovable piece with a passable flag and no setup work.
 */
using UnityEngine;

namespace Match3Engine
{
	public class Obstacle : Immovable 
	{
		public bool passable;

	    public override void Initialize()
	    {
	        
	    }
    }
}
