/*
 * Plain data types for extras granted during a level: added moves, added time, returned lizards,
 * and a bundle of moves, time and a count for each booster.
 */
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Empty base, so every kind of extra can be passed as one type.
    /// </summary>
    public class Goods
    {

    }

    public class ExtraMoves : Goods
    {
        public int Count;
    }

    public class ExtraTime : Goods
    {
        public float Count;
    }

    public class ExtraBundle : Goods
    {
        public int MovesCount;
        public float TimeAdd;
        public int BombsCount;
        public int DynamiteCount;
        public int WarheadsCount;
        public int MegaBombCount;
        public int DepthBombCount;
        public int LightningCount;
        public int HammerCount;
        public int SwapCount;
    }
    public class ReturnLizards : Goods
    {
        public int Count;
    }
}
