/*
 * Picks corner border sprites for a tile from the neighbour flags in Env, which the owning
 * component fills before calling UpdateState. Each corner in Utils.GroundBorderNears looks at a
 * few directions. The flags set among them form a sub-mask, and its index in that corner's
 * Utils.GroundBorderMasks list selects a sprite; a sub-mask absent from the list hides that
 * corner.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Match3Engine {
    public class BorderedTile : MonoBehaviour {
        public Dictionary<int, bool> Env;

        public Sprite[] ltBorderSprites;
        public Sprite[] lbBorderSprites;
        public Sprite[] rtBorderSprites;
        public Sprite[] rbBorderSprites;
        public SpriteRenderer[] borders;

        /// <summary>
        /// Filled in Awake from the inspector arrays; each array must line up index for index with
        /// that corner's list in Utils.GroundBorderMasks.
        /// </summary>
        private Dictionary<Utils.TileBorder, Sprite[]> borderSprites;

        private int _prevEnvMask;

        private void Awake() {
            Env = new Dictionary<int, bool>(8);

            borderSprites = new Dictionary<Utils.TileBorder, Sprite[]>
            {
                {Utils.TileBorder.LeftTop, ltBorderSprites},
                {Utils.TileBorder.LeftBottom, lbBorderSprites},
                {Utils.TileBorder.RightTop, rtBorderSprites},
                {Utils.TileBorder.RightBottom, rbBorderSprites},
            };
        }

        private int GetEnvMask() {
            var ret = 0;
            foreach ( var env in Env ) {
                if ( env.Value ) {
                    ret |= env.Key;
                }
            }
            return ret;
        }

        public void UpdateState() {
            var maski = 0;
            var mask = GetEnvMask();
            // The stored mask starts at 0, so a first call whose mask is also 0 leaves every
            // border renderer as it was.
            if ( mask != _prevEnvMask ) {
                _prevEnvMask = mask;
            } else {
                return;
            }
            foreach ( var kv in Utils.GroundBorderNears ) {
                var key = kv.Key;
                var dirs = kv.Value;
                maski = 0;
                foreach ( var dir in dirs ) {
                    // Throws if this direction was never written into Env.
                    if ( Env[dir] ) {
                        maski |= dir;
                    }
                }
                var masks = Utils.GroundBorderMasks[key];
                var border = System.Array.IndexOf(masks, maski);
                if ( border >= 0 ) {
                    // The cast means the borders array must be ordered by the numeric values of
                    // Utils.TileBorder.
                    borders[(int) key].enabled = true;
                    borders[(int) key].sprite = borderSprites[key][border];
                } else {
                    borders[(int) key].enabled = false;
                }
            }
        }
    }
}
