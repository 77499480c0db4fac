/*
 * Shared string keys and tuning numbers for the engine: object-type names, animation clip names,
 * sound names, function names, collect-goal text keys, and a few limits and speeds. Most are
 * const, but BombCrushSounds, COLLECT_CHIP_LOC, CoinsForBomb and TRANSPARENT_COLOR are static
 * fields. Any code can change those at runtime, and every reader sees the change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine {
    public static class Constants {
        /// <summary>
        /// Some values differ from their identifiers (BERRY is "SimpleChip", JAM is "Juice"), so
        /// code comparing names must use the constant, not the identifier's wording.
        /// </summary>
        public const string EMPTY_SLOT = "SlotEmpty";
        public const string WATER = "Water";
        public const string PHOTO = "Photo";
        public const string FIELD_BORDER = "FieldBorder";
        public const string BERRY = "SimpleChip";
        public const string RAINBOW = "Rainbow";
        public const string WALL = "Wall";
        public const string JELLY = "Jelly";
        public const string BLOCK = "Block";
        public const string COLOR_BLOCK = "ColorBlock";
        public const string STONE = "Stone";
        public const string BOTTLE = "Bottle";
        public const string FRUITBOX = "Fruitbox";
        public const string OBSTACLE = "Obstacle";
        public const string COLLECTOR = "Collector";
        public const string HONEY = "Honey";
        public const string PORTAL = "Portal";
        public const string GROUND = "Ground";
        public const string EMPTY_CHIP = "EmptyChip";
        public const string JAM = "Juice";
        public const string CAP = "Cap";
        public const string ICE = "Ice";
        public const string NUT = "Nut";
        public const string LOCK = "Lock";
        public const string TRANSPORTER = "Transporter";
        public const string LIGHTNING = "Lightning";
        public const string SMOOTH_LIGHTNING = "SmoothLightning";
        public const string LIZARD_HOLE = "LizardHole";
        public const string LIZARD = "Lizard";
        public const string BOMBCORN = "Bombcorn";
        public const string CAT = "Cat";
        public const string ROLLER = "Roller";
        public const string COLOR_BOTTLE = "ColorBottle";
        public const string MULTY_SLOT_BLOCK = "MultiSlotBlock";

        /// <summary>
        /// Transporter plays "FadeOut" and "FadeIn" as literals equal to CHIP_FADEOUT_ANIM and
        /// CHIP_FADEIN_ANIM, so changing these values alone does not change those calls.
        /// </summary>
        public const string CHIP_APPEAR_ANIM = "Appear";
        public const string CHIP_DESTROY_ANIM = "Destroy";
        public const string CHIP_IDLE_ANIM = "Idle";
        public const string CHIP_FALL_ANIM = "Fall";
        public const string CHIP_FADEIN_ANIM = "FadeIn";
        public const string CHIP_FADEOUT_ANIM = "FadeOut";
        public const string CHIP_BUMPDOWN_ANIM = "BumpDown";
        public const string CHIP_HINT_ANIM = "Hint";
        public const string CHIP_LOCKED_ANIM = "Locked";
        public const string CHIP_DEFEAT_ANIM = "Defeat";
        public const string CHIP_PORTALIN_ANIM = "PortalIn";
        public const string CHIP_PORTALOUT_ANIM = "PortalOut";

        public const string CAT_THIEVE_ANIM = "Thieve";
        public const string CAT_STAN_ANIM = "Stan";
        public const string CAT_STAN_OFF_ANIM = "StanOff";

        public const string ROLLER_MOVE_ANIM = "Move";
        public const string ROLLER_DESTROY_ANIM = "Destroy";

        /// <summary>
        /// CHIP_DESTROY_ANIM and the roller, block, stone, honey, color box and grass destroy names
        /// all share the value "Destroy", so the value alone cannot tell which one was meant.
        /// </summary>
        public const string BLOCK_DESTROY_ANIM = "Destroy";
        public const string BOTTLE_DAMAGE_ANIM = "Damage";
        public const string STONE_DESTROY_ANIM = "Destroy";
        public const string HONEY_DESTROY_ANIM = "Destroy";
        public const string COLOR_BOX_DESTROY_ANIM = "Destroy";
        public const string COLOR_BOX_DAMAGE_ANIM = "Damage";
        public const string GRASS_DESTROY_ANIM = "Destroy";

        /// <summary>
        /// Some sounds share a value: the grass and color box crush sounds are both "GrassCrush",
        /// the block, bottle and stone crush sounds are all "BlockCrush", and TILE_APPEAR_SOUND
        /// equals SWAP_SUCCESS_SOUND. Editing one of these leaves the others unchanged.
        /// </summary>
        public const string COINS_ADD_SOUND = "CoinsAdd";
        public const string COIN_GET_SOUND = "GetCoin";
        public const string MATCH_FLY = "MatchFly";
        public const string JAM_BOTTOM_SOUND = "JamBottom";
        public const string CHIP_CRUSH_SOUND = "ChipCrush";
        public const string CHIP_HIT_SOUND = "ChipHit";
        public const string ICE_CRUSH_SOUND = "IceCrush";
        public const string LOCK_CRUSH_SOUND = "RopeCrush";
        public const string GRASS_CRUSH_SOUND = "GrassCrush";
        public const string COLOR_BOX_CRUSH_SOUND = "GrassCrush";
        public const string BLOCK_CRUSH_SOUND = "BlockCrush";
        public const string BOTTLE_CRUSH_SOUND = "BlockCrush";
        public const string STONE_CRUSH_SOUND = "BlockCrush";
        public const string FLASK_FILL_SOUND = "FlaskFill";
        public const string RAINBOW_CRUSH_SOUND = "RainbowCrush";
        public const string RAINBOW_TILE_CHARGE_SOUND = "TileCharge";
        public const string RAINBOW_CREATE_SOUND = "CreateRainbow";
        public const string BOMB_CREATE_SOUND = "CreateBomb";
        public const string TIME_WARNING_SOUND = "TimeWarning";
        public const string YOU_WIN_SOUND = "YouWin";
        public const string MENU_MUSIC_SOUND = "Menu";
        public const string FIELD_MUSIC_SOUND = "Field";
        public const string SWAP_FAILED_SOUND = "SwapFailed";
        public const string SWAP_SUCCESS_SOUND = "SwapSuccess";
        public const string TILE_APPEAR_SOUND = "SwapSuccess";


        /// <summary>
        /// Five entries at indexes 0 to 4, and the last two are both "Bomb3Crush". Any index of 5
        /// or more throws IndexOutOfRangeException.
        /// </summary>
        public static       string[]              BombCrushSounds = {
            "Bomb0Crush",
            "Bomb1Crush",
            "Bomb2Crush",
            "Bomb3Crush",
            "Bomb3Crush"
        };

        public const string DESTROY_CHIP_FUNC = "DestroyChipFunction";
        public const string CLEAR_CHIP_FUNC = "ClearChipFunction";

        public const string COLLECT_PHOTOFRAG_LOC = "CollectGnome";
        public const string COLLECT_JAM_LOC = "CollectJam";
        public const string COLLECT_HONEY_LOC = "ClearHoney";
        public const string COLLECT_LIZARD_LOC = "CollectLizards";

        /// <summary>
        /// Keyed by integer id with gaps, and the entries are not in numeric order (29 comes after
        /// 45), which has no effect on lookups. The indexer throws KeyNotFoundException for an id
        /// not listed here, so other ids need TryGetValue or ContainsKey.
        /// </summary>
        public static Dictionary<int, string> COLLECT_CHIP_LOC = new Dictionary<int, string> {
            {0, "CollectCherry"},
            {1, "CollectApple"},
            {2, "CollectBilberry"},
            {3, "CollectLemon"},
            {4, "CollectGrape"},
            {5, "CollectRasberry"},
            {6, "CollectNut"},
            {12, "CollectCoins"},
            {13, "CollectLadybug"},
            {16, "CollectHoney"},
            {17, "CollectColorBlock"},
            {21, "CollectPomegranate"},
            {22, "CollectWatermelon"},
            {23, "CollectPumpkin"},
            {24, "CollectTNTBarrel"},
            {25, "CollectFruitMix"},
            {40, "CherryStar"},
            {41, "AppleStar"},
            {42, "BilberryStar"},
            {43, "LemonStar"},
            {44, "GrapeStar"},
            {45, "RaspberryStar"},
            {29, "CollectColorBottle"},
            {47, "CollectBerriesWithStar"}
        };

        public const int BERRY_MAX_ID = 5;
        public const int BOMB_BARREL_RADIUS = 3;
        public const int BOMB_MAX_RADIUS = 4;
        public const int BOMBS_MAX_CHAIN = 5;
        public const float BOMBS_CHAIN_ENERGY_BOOST = 1.5f;
        public const int FRUITBOX_CHIP_CHANGE_COUNT = 5;
        public const int FRUITBOX_MAX_LEVEL = 3;

        /// <summary>
        /// Only ids 21 to 25 have entries; the indexer throws for any other id.
        /// </summary>
        public static Dictionary<int, int> CoinsForBomb = new Dictionary<int, int> {
            {21, 1},
            {22, 1},
            {23, 2},
            {24, 3},
            {25, 2}
        };

        public const float WAIT_BOMB_APPEAR_EFFECT = 0.6f;

        public const  int OUT_OF_RANGE_COLOR = -1;

        public const float COLOR_BOTTLE_FILLING_SPEED = 5f;
        public const float COLOR_BOTTLE_UNFILLING_SPEED = 15f;

        /// <summary>
        /// White with zero alpha. It is a mutable static, not readonly, so assigning it changes the
        /// value for every caller.
        /// </summary>
        public static Color TRANSPARENT_COLOR = new Color(1, 1, 1, 0);
    }
}
