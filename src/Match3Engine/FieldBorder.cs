using UnityEngine;
using System.Collections.Generic;


namespace Match3Engine
{
    public class FieldBorder : MonoBehaviour
    {
        public Slot slot;
        BorderedTile _tile;

        // U N I T Y   M E T H O D S

        void Awake()
        {
            _tile = GetComponent<BorderedTile>();
        }

        private void OnDestroy()
        {

        }

        public void Initialize()
        {
            DetectBorders();
        }

        void DetectBorders()
        {
            if (!slot)
                return;

            foreach (KeyValuePair<int, int[]> entry in Utils.DirMap)
            {
                var dir = entry.Value;

                // A side is marked as a border when there is no slot in that direction.
                _tile.Env[entry.Key] = !FieldAssistant.main.GetSlot(slot.x + dir[0], slot.y + dir[1]); // any blocker
            }

            _tile.UpdateState(); // call show borders rendering
        }
    }

}
