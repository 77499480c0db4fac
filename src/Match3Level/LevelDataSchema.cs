/*
 * Classes that XmlSerializer maps a level file onto. LevelData is the root and holds one
 * FieldData, which carries a grid of Row elements made of Clmn cells, plus optional goal, spawn
 * and object-placement sections. Settings are mostly XML attributes whose names often differ from
 * the field names, so renaming either side breaks loading of existing files. A cell attribute left
 * out of a file keeps its initializer value, such as -1 for fruit and the colours.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Match3Level
{
    /// <summary>
    /// One grid cell; a missing attribute leaves a bool false and an int 0, except fruit,
    /// blockColor and cornColor, which default to -1 and so differ from an explicit 0.
    /// </summary>
    public class CellData
    {
        //exists
        [XmlAttribute("cell")]
        public bool exists;

        //birth
        [XmlAttribute("birth")]
        public bool birth;

        //collector
        [XmlAttribute("collector")]
        public bool isColletor;

        //fruitBox
        [XmlAttribute("fruitBox")]
        public bool isFruitBox;

        //fruit
        [XmlAttribute("fruit")]
        public int fruit = -1;

        //rope
        [XmlAttribute("rope")]
        public int locks;

        //blockFull
        [XmlAttribute("blockFull")]
        public bool blockFull;

        //block
        [XmlAttribute("block")]
        public int block;

        //blockCol
        [XmlAttribute("blockCol")]
        public int blockColor = -1;

        //cornCol
        [XmlAttribute("cornCol")]
        public int cornColor = -1;

        [XmlAttribute("photo_frag")]
        public bool photoFrag;

        [XmlAttribute("ice")]
        public int ice;

        [XmlAttribute("addMove")]
        public int countFreeMoves;

        [XmlAttribute("borderL")]
        public bool borderLeft;

        [XmlAttribute("borderR")]
        public bool borderRight;

        [XmlAttribute("borderU")]
        public bool borderUpper;

        [XmlAttribute("borderD")]
        public bool borderDown;

        [XmlAttribute("streamNum")]
        public int streamNum;

        [XmlAttribute("streamLen")]
        public int streamLenght;

        [XmlAttribute("streamCel")]
        public bool streamCel;

        [XmlAttribute("rabbitHole")]
        public int rabbitHole;

        /// <summary>
        /// Held as a string rather than a number; LevelData declares string constants named MUD_*
        /// alongside it.
        /// </summary>
        [XmlAttribute("mud")]
        public string mud;

        [XmlAttribute("rock")]
        public bool rock;

        [XmlAttribute("star")]
        public bool star;

        [XmlAttribute("leaf")]
        public int leaf;

        [XmlAttribute("water")]
        public bool water;

        [XmlAttribute("whole")]
        public bool whole;

        //bombPower
        [XmlAttribute("bombPower")]
        public int bombPower;

        //yogurt
        [XmlAttribute("yogurt")]
        public int yogurt;

        //ladyBug
        [XmlAttribute("ladyBug")]
        public int ladyBug;

        //cat
        [XmlAttribute("cat")]
        public bool cat;

        //catFunc
        [XmlAttribute("catFunc")]
        public int catFunc;

        //lizardCol
        [XmlAttribute("lizardCol")]
        public int lizardColor;

        //lizardBirth
        [XmlAttribute("lizardBirth")]
        public bool lizardBirth;

        [XmlAttribute("lizardExtBirth")]
        public bool lizardExtBirth;

        /// <summary>
        /// Per-cell attributes, separate from FieldData.width and height, which are computed from
        /// the grid.
        /// </summary>
        [XmlAttribute("width")]
        public int width;

        [XmlAttribute("height")]
        public int height;
    }

    /// <summary>
    /// One Row element; its repeated Clmn children become cells, which starts as an empty array, so
    /// Count is 0 for a row with no columns.
    /// </summary>
    public class LineData
    {
        [XmlElement("Clmn")]
        public CellData[] cells = new CellData[0];

        /// <summary>
        /// Indexes straight into cells, so an out-of-range index throws IndexOutOfRangeException.
        /// </summary>
        public CellData this[int index]
        {
            get { return cells[index]; }
            set { cells[index] = value; }
        }

        public int Count { get { return cells.Length; } }
    }

    /// <summary>
    /// One fruit entry: a colour number and its spawn chance, read from the color and chance
    /// attributes.
    /// </summary>
    public class Fruits
    {
        [XmlAttribute("color")]
        public int num;
        [XmlAttribute("chance")]
        public int probability;
    }

    /// <summary>
    /// Goal1, Goal2 and Goal3 share one shape but are separate types, each bound to its own element
    /// in FieldData.
    /// </summary>
    public class Goal1
    {
        [XmlAttribute("fruit")]
        public int colorId;
        [XmlAttribute("sum")]
        public int count;
    }

    public class Goal2
    {
        [XmlAttribute("fruit")]
        public int colorId;
        [XmlAttribute("sum")]
        public int count;
    }

    public class Goal3
    {
        [XmlAttribute("fruit")]
        public int colorId;
        [XmlAttribute("sum")]
        public int count;
    }

    /// <summary>
    /// Star goals add a spawn chance and an on-field cap; BerryWithStarMiniLogic reads both, and it
    /// uses colorId minus 40 as the chip colour.
    /// </summary>
    public class StarGoal1
    {
        [XmlAttribute("fruit")]
        public int colorId;
        [XmlAttribute("sum")]
        public int count;
        [XmlAttribute("chance")]
        public int chance;
        [XmlAttribute("max_on_field")]
        public int maxOnField;
    }

    public class StarGoal2
    {
        [XmlAttribute("fruit")]
        public int colorId;
        [XmlAttribute("sum")]
        public int count;
        [XmlAttribute("chance")]
        public int chance;
        [XmlAttribute("max_on_field")]
        public int maxOnField;
    }

    /// <summary>
    /// max_on_field maps to max and goal maps to total.
    /// </summary>
    public class Jam
    {
        [XmlAttribute("chance")]
        public int chance;

        [XmlAttribute("max_on_field")]
        public int max;

        [XmlAttribute("goal")]
        public int total;
    }

    public class Nuts
    {
        [XmlAttribute("chance")]
        public int chance;

        [XmlAttribute("max_on_field")]
        public int max;
    }

    /// <summary>
    /// The birth_delay, rebirth_delay, goal and max_on_field attributes map onto fields with
    /// different names.
    /// </summary>
    public class LizardSettings
    {
        [XmlAttribute("birth_delay")]
        public int bornMovesCount;

        [XmlAttribute("rebirth_delay")]
        public int rebornMovesCount;

        [XmlAttribute("goal")]
        public int squidLevelTarget;

        [XmlAttribute("max_on_field")]
        public int maxOnField;
    }

    /// <summary>
    /// Read by BombcornMiniLogic: chance becomes the bombcorn spawn chance and max becomes the
    /// on-field cap.
    /// </summary>
    public class CornSettings
    {
        [XmlAttribute("chance")]
        public int chance;

        [XmlAttribute("max_on_field")]
        public int max;
    }

    public class PhotoFragment
    {
        [XmlAttribute("photo")]
        public string photoId;

        [XmlAttribute("offsetX")]
        public int offsetX;

        [XmlAttribute("offsetY")]
        public int offsetY;
    }
    
    /// <summary>
    /// Grid position, fruit colour, capacity (stored as charge) and angle for one Roller entry.
    /// </summary>
    public class RollerSettings
    {
        [XmlAttribute("x")]
        public int xPos;
        
        [XmlAttribute("y")]
        public int yPos;
        
        [XmlAttribute("fruit")]
        public int color;
        
        [XmlAttribute("capacity")]
        public int charge;

        [XmlAttribute("angle")]
        public int angle;
    }

    /// <summary>
    /// colorEnumeration has no wrapper: each colorEnumeration child element becomes one int in the
    /// array.
    /// </summary>
    public class ColorBottleData
    {
        [XmlAttribute("x")]
        public int xPos;
        
        [XmlAttribute("y")]
        public int yPos;
        
        [XmlAttribute("capacity")]
        public int capacity;

        [XmlElement("colorEnumeration")]
        public int[] colorEnumeration;
    }

    /// <summary>
    /// Carries no data; FieldData.yogurt only records whether the element is present, and is null
    /// when it is absent.
    /// </summary>
    [Serializable]
    public class GoalYogurt
    {
    }

    /// <summary>
    /// The root element is named root and holds a single Level child, which is deserialized into
    /// levelData.
    /// </summary>
    [XmlRoot("root")]
    public class LevelData
    {
        [XmlElement("Level")]
        public FieldData levelData;

        public const string MUD_COINS = "coins";
        public const string MUD_BLOCK = "block";
        public const string MUD_BOMB  = "bomb";
        public const string MUD_FLASH = "flash";
    }

    public class FieldData
    {
        /// <summary>
        /// LevelId and fixedTasks have no XML attribute, so XmlSerializer maps them as child
        /// elements with the same names; fixedTasks stays false if absent.
        /// </summary>
        public string LevelId;

        public bool fixedTasks = false;

        /// <summary>
        /// Each unwrapped Row becomes one line, and lines[y] is row y, so the grid is indexed by
        /// row first.
        /// </summary>
        [XmlElement("Row")]
        public LineData[] lines;

        /// <summary>
        /// Fruits is a wrapper element whose fruit children fill the array.
        /// </summary>
        [XmlArray("Fruits")]
        [XmlArrayItem("fruit")]
        public Fruits[] fruits;

        [XmlElement("Jam")]
        public Jam jam;

        [XmlElement("Nuts")]
        public Nuts nuts;

        [XmlElement("Goal1")]
        public Goal1 goal1;

        [XmlElement("Goal2")]
        public Goal2 goal2;

        [XmlElement("Goal3")]
        public Goal3 goal3;

        [XmlElement("StarGoal1")]
        public StarGoal1 starGoal1;

        [XmlElement("StarGoal2")]
        public StarGoal2 starGoal2;

        [XmlElement("LizardSettings")]
        public LizardSettings lizardSettings;

        [XmlElement("GoalYogurt")]
        public GoalYogurt yogurt;

        [XmlElement("CornSettings")]
        public CornSettings cornSettings;

        [XmlElement("PhotoFragment")]
        public PhotoFragment photoFragment;

        [XmlArray("RollerSettings")]
        [XmlArrayItem("Roller")]
        public RollerSettings[] rollerSettings;

        [XmlArray("ColorBottleSettings")]
        [XmlArrayItem("ColorBottle")]
        public ColorBottleData[] colorBottles;

        /// <summary>
        /// Reads the first row's cell count, so it needs at least one row to be present.
        /// </summary>
        public int width
        {
            get
            {
                return lines[0].Count;
            }
        }

        public int height
        {
            get
            {
                return lines.Length;
            }
        }

        /// <summary>
        /// The number of fruit entries the level defines.
        /// </summary>
        public int chipCount
        {
            get
            {
                return fruits.Length;
            }
        }

        /// <summary>
        /// Indexes by row, then column: GetCell(2, 0) is the third cell of the first row.
        /// </summary>
        public CellData GetCell(int x, int y)
        {
            return lines[y].cells[x];
        }
    }
}
