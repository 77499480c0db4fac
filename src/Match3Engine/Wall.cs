/*
 * Places a wall between two neighbouring field cells: with h set, between (x, y) and (x, y + 1),
 * otherwise between (x, y) and (x + 1, y). Initialize marks the facing sides of both slots, or
 * destroys the wall object if either slot is missing. Awake and OnDestroy keep it registered with
 * FieldAssistant.
 */
using UnityEngine;

namespace Match3Engine {
    public class Wall : MonoBehaviour {

        public bool h;
        public int  x = 4;
        public int  y = 3;

        private void Awake() {
            FieldAssistant.main.CacheItem(this);
        }

        private void OnDestroy() {
            FieldAssistant.main.RemoveCachedItem(this);
        }

        public void Initialize() {
            if ( h ) {
                if ( FieldAssistant.main.field.slots[x, y] && FieldAssistant.main.field.slots[x, y + 1] ) {
                    FieldAssistant.main.GetNearSlot(x, y, Side.Top).SetWall(Side.Bottom);
                    FieldAssistant.main.GetSlot(x, y).SetWall(Side.Top);
                } else {
                    Destroy(gameObject);
                }
            }
            if ( !h ) {
                if ( FieldAssistant.main.field.slots[x, y] && FieldAssistant.main.field.slots[x + 1, y] ) {
                    FieldAssistant.main.GetNearSlot(x, y, Side.Right).SetWall(Side.Left);
                    FieldAssistant.main.GetSlot(x, y).SetWall(Side.Right);
                } else {
                    Destroy(gameObject);
                }
            }
        }
    }
}
