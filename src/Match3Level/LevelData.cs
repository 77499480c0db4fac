/*
 * XML shape of the levels balance table: a root element holding level entries, whose attributes
 * map to capacity, level file id, coins, steps and time.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Match3Level
{
    [XmlRoot("root")]
    public class LevelsBalance
    {
        [XmlElement("level")]
        public LevelBalance[] levels;   
    }

    public class LevelBalance
    {
        [XmlAttribute("capacity")]
        public int capacity;

        [XmlAttribute("file")]
        public string levelId;
        
        [XmlAttribute("coins")]
        public int coins;
        
        [XmlAttribute("steps")]
        public int steps;
        
        [XmlAttribute("time")]
        public int time;
    }
}
