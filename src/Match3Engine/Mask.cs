/*
 * Mutable 32-bit layer mask in which layer n owns bit 1 << n for n from 0 to 31. The changing
 * methods return the same instance, so calls can be chained.
 */
using UnityEngine;

namespace Match3Engine {
    public class Mask {
        private const int ALL_LAYERS = -1;

        private int _mask;

        public Mask(params int[] layers) {
            _mask = GetBitMask(layers);
        }

        /// <summary>
        /// No range check here: C# keeps only the low five bits of a shift count, so layer 33 tests
        /// bit 1.
        /// </summary>
        public bool HasLayer(int layer) {
            return ((_mask & (1 << layer)) != 0);
        }

        public Mask AddLayer(int layer) {
            if ( layer < 0 || layer > 31 ) {
                Debug.LogError("Layer out of range [0-31]");
                return this;
            }

            _mask |= 1 << (layer & 31);
            return this;
        }

        public Mask RemoveLayer(int layer) {
            if ( layer < 0 || layer > 31 ) {
                Debug.LogError("Layer out of range [0-31]");
                return this;
            }

            _mask &= ~(1 << (layer & 31));
            return this;
        }

        public Mask Invert() {
            _mask = ~_mask;
            return this;
        }

        /// <summary>
        /// Reads at most the first 32 entries and skips values outside 0 to 31 without logging;
        /// layers 0 and 3 give 1 | 8 = 9.
        /// </summary>
        public static int GetBitMask(params int[] layers) {
            int mask = 0;
            int len = Mathf.Min(32, layers.Length);
            for ( int i = 0; i < len; i++ ) {
                if ( layers[i] >= 0 && layers[i] <= 31 ) {
                    mask |= (1 << (layers[i] & 31));
                }
            }
            return mask;
        }
    }
}
