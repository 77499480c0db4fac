/*
 * An immovable item whose Initialize does nothing to its slot or chip.
 */
using UnityEngine;


namespace Match3Engine
{
    public class Collector : Immovable
    {
        public override void Initialize()
        {

        }
    }

}
