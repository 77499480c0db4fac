/*
 * Registers itself with FieldAssistant and, on Initialize, flags every direction in Utils.DirMap
 * whose neighbouring cell has no water. BorderedTile then picks border sprites from those flags.
 * Without a slot, the borders are left unchanged.
 */
using UnityEngine;

namespace Match3Engine {
    public class Water : MonoBehaviour {
        public Slot slot;

        private BorderedTile _tile;

        private void Awake() {
            FieldAssistant.main.CacheItem(this);
            _tile = GetComponent<BorderedTile>();
        }

        private void OnDestroy() {
            FieldAssistant.main.RemoveCachedItem(this);
        }

        public void Initialize() {
            DetectBorders();
        }

        private void DetectBorders() {
            if ( !slot ) {
                return;
            }

            foreach ( var kv in Utils.DirMap ) {
                var offset = kv.Value;
                _tile.Env[kv.Key] = !FieldAssistant.main.GetWater(slot.x + offset[0], slot.y + offset[1]);
            }

            _tile.UpdateState();
        }
    }
}
