using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Helpers of the match-3 engine: waits on the board state, direction tables for tiles that draw
    /// borders against their neighbours, and small vector and list helpers.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Corners of a bordered tile; the value is the index into BorderedTile.borders.
        /// </summary>
        public enum TileBorder
        {
            LeftTop = 0,
            LeftBottom = 1,
            RightTop = 2,
            RightBottom = 3
        }

        // Direction bit flags, the keys of DirMap and of BorderedTile.Env.
        const int TOP = 1;
        const int RIGHT = 2;
        const int BOTTOM = 4;
        const int LEFT = 8;
        const int TOP_RIGHT = 16;
        const int BOTTOM_RIGHT = 32;
        const int BOTTOM_LEFT = 64;
        const int TOP_LEFT = 128;

        public static readonly Side[] straightSides = { Side.Top, Side.Bottom, Side.Left, Side.Right };

        public static readonly Side[] allSides =
        {
            Side.Top, Side.Bottom, Side.Left, Side.Right,
            Side.TopLeft, Side.TopRight, Side.BottomLeft, Side.BottomRight
        };

        /// <summary>
        /// Direction flag to its (x, y) offset.
        /// </summary>
        public static readonly Dictionary<int, int[]> DirMap = new Dictionary<int, int[]>
        {
            { TOP, new[] { 0, 1 } },
            { RIGHT, new[] { 1, 0 } },
            { BOTTOM, new[] { 0, -1 } },
            { LEFT, new[] { -1, 0 } },
            { TOP_RIGHT, new[] { 1, 1 } },
            { BOTTOM_RIGHT, new[] { 1, -1 } },
            { BOTTOM_LEFT, new[] { -1, -1 } },
            { TOP_LEFT, new[] { -1, 1 } }
        };

        /// <summary>
        /// The three directions that decide how a corner of a tile is drawn: its two sides and the
        /// diagonal between them.
        /// </summary>
        public static readonly Dictionary<TileBorder, int[]> GroundBorderNears = new Dictionary<TileBorder, int[]>
        {
            { TileBorder.LeftTop, new[] { LEFT, TOP, TOP_LEFT } },
            { TileBorder.LeftBottom, new[] { LEFT, BOTTOM, BOTTOM_LEFT } },
            { TileBorder.RightTop, new[] { RIGHT, TOP, TOP_RIGHT } },
            { TileBorder.RightBottom, new[] { RIGHT, BOTTOM, BOTTOM_RIGHT } }
        };

        /// <summary>
        /// Per corner, the open-side masks in the order of that corner's sprites: both sides with
        /// and without the diagonal, one side with and without it, the diagonal alone.
        /// </summary>
        public static readonly Dictionary<TileBorder, int[]> GroundBorderMasks = new Dictionary<TileBorder, int[]>
        {
            { TileBorder.LeftTop, CornerMasks(LEFT, TOP, TOP_LEFT) },
            { TileBorder.LeftBottom, CornerMasks(LEFT, BOTTOM, BOTTOM_LEFT) },
            { TileBorder.RightTop, CornerMasks(RIGHT, TOP, TOP_RIGHT) },
            { TileBorder.RightBottom, CornerMasks(RIGHT, BOTTOM, BOTTOM_RIGHT) }
        };

        static int[] CornerMasks(int side, int other, int diagonal)
        {
            return new[]
            {
                side | other | diagonal, side | other,
                side | diagonal, side,
                other | diagonal, other,
                diagonal
            };
        }

        /// <summary>
        /// Waits until condition has held for delay seconds in a row.
        /// </summary>
        public static IEnumerator WaitFor(Func<bool> condition, float delay)
        {
            yield return new WaitWhile(condition, delay);
        }

        /// <summary>
        /// Yield instruction that keeps waiting until its condition has held for delay seconds in a
        /// row. It starts over after each use, so one instance can be yielded again and again.
        /// </summary>
        public class WaitWhile : CustomYieldInstruction
        {
            readonly Func<bool> _condition;
            readonly float _delay;
            float _heldSince = -1f;

            public WaitWhile(Func<bool> condition, float delay)
            {
                _condition = condition;
                _delay = delay;
            }

            public override bool keepWaiting
            {
                get
                {
                    if (!_condition())
                    {
                        _heldSince = -1f;
                        return true;
                    }
                    if (_heldSince < 0f)
                        _heldSince = Time.time;
                    if (Time.time - _heldSince < _delay)
                        return true;
                    _heldSince = -1f;
                    return false;
                }
            }
        }

        public static Vector3 Rotate2DVec(Vector3 v, float degrees)
        {
            return Quaternion.Euler(0f, 0f, degrees) * v;
        }

        /// <summary>
        /// Up to count distinct random elements of list that satisfy condition.
        /// </summary>
        public static List<T> GetRandomElements<T>(List<T> list, Predicate<T> condition, int count)
        {
            var candidates = list.FindAll(condition);
            var result = new List<T>();
            while (result.Count < count && candidates.Count > 0)
            {
                int i = UnityEngine.Random.Range(0, candidates.Count);
                result.Add(candidates[i]);
                candidates.RemoveAt(i);
            }
            return result;
        }

        static readonly string[] _chipAnimations =
        {
            Constants.CHIP_APPEAR_ANIM, Constants.CHIP_DESTROY_ANIM, Constants.CHIP_IDLE_ANIM,
            Constants.CHIP_FALL_ANIM, Constants.CHIP_FADEIN_ANIM, Constants.CHIP_FADEOUT_ANIM,
            Constants.CHIP_BUMPDOWN_ANIM, Constants.CHIP_HINT_ANIM, Constants.CHIP_LOCKED_ANIM,
            Constants.CHIP_DEFEAT_ANIM, Constants.CHIP_PORTALIN_ANIM, Constants.CHIP_PORTALOUT_ANIM
        };

        /// <summary>
        /// The chip clip now playing on anim, or null.
        /// </summary>
        public static string GetCurrAnimationName(Animation anim)
        {
            foreach (var name in _chipAnimations)
                if (anim.IsPlaying(name))
                    return name;
            return null;
        }

        public static SpriteRenderer CreateChildSprite(Transform parent, string name, int sortingOrder)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sortingOrder = sortingOrder;
            return sr;
        }
    }
}
