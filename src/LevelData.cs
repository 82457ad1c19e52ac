/*
 * Describes one level as a tree that XmlSerializer can read and write. LevelData holds the level's
 * settings and a list of Lane entries. Each Lane holds its own settings plus optional lists of
 * collectible, powerup, obstacle and blocker items placed along it. Values the serializer cannot
 * write directly are kept in ignored fields and exposed through tagged properties: a bool as a
 * Yes/No value, Vector2 ranges as start and end floats, and a float list as one space-separated
 * string. The user time fields are ignored by the serializer, so they never reach the level file.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class LevelData
{
    [XmlAttribute] public string name;
    [XmlAttribute] public Style style;
    [XmlAttribute] public float stdTime;
    [XmlAttribute] public float bestTime;

    [HideInInspector, XmlIgnore] public bool isUnlocked;

    [XmlAttribute] public String hint;
    [XmlIgnore] public List<Lane> lanes;

    [XmlAttribute] public int difficulty = 1;
    /// <summary>
    /// Both start at float.MaxValue, so any real run time compares as smaller. Since the serializer
    /// skips them, a freshly loaded level always has this value until game code sets it.
    /// </summary>
    [XmlIgnore, HideInInspector] public float bestUserTime = float.MaxValue;
    [XmlIgnore, HideInInspector] public float lastUserTime = float.MaxValue;

    /// <summary>
    /// Enum members are written to XML by name, so renaming or removing one stops older level files
    /// that use it from loading. The same holds for every enum here.
    /// </summary>
    public enum Style
    {
        Africa, City, Desert, Country, Jungle, Mountain, Swamp, Tropics
    }

    [XmlAttribute]
    public YesNo unlocked
    {
        // Only YesNo.Yes maps to true; any other value read from the XML leaves the level locked.
        get { return isUnlocked ? YesNo.Yes : YesNo.No; }
        set { isUnlocked = value == YesNo.Yes; }
    }

    [XmlElement("Lane")]
    public List<Lane> Lanes
    {
        // An empty list writes no Lane elements at all, matching the rule that empty lists stay
        // out of the XML. The reader fills the list it gets back here, so this returns it as is.
        get { return lanes; }
        set { lanes = value; }
    }

    [System.Serializable]
    public class CollectItem
    {
        [XmlAttribute] public Collectible.Type type;
        /// <summary>
        /// Vector2 is not written as an attribute, so its x and y travel as start and end. For
        /// example, start="2" end="5" gives range (2, 5).
        /// </summary>
        [XmlIgnore]    public Vector2 range;

        [XmlAttribute]
        public float start { get { return range.x; } set { range.x = value; } }

        [XmlAttribute]
        public float end { get { return range.y; } set { range.y = value; } }

        /// <summary>
        /// Keeps -1 when the attribute is absent from the XML, because the serializer then leaves
        /// the initializer's value in place.
        /// </summary>
        [XmlAttribute]
        public int vehicleId = -1;
    }

    [System.Serializable]
    public class PowerupItem
    {
        [XmlAttribute] public PowerupType type;
        [XmlIgnore]    public Vector2 range;

        [XmlAttribute]
        public float start { get { return range.x; } set { range.x = value; } }

        [XmlAttribute]
        public float end { get { return range.y; } set { range.y = value; } }
    }

    [System.Serializable]
    public class Obstacle
    {
        /// <summary>
        /// Gives each nested enum named Type its own XML type name, so the serializer does not meet
        /// several types with the same name.
        /// </summary>
        [XmlType("ObstacleType")]
        public enum Type
        {
            Bridge,
			Bridge2,
            Cactus,
            Manhole,
            ShopNPC,
            Lillypad,
        }

        [XmlAttribute] public Type type;
        [XmlAttribute] public float position;
    }

    [System.Serializable]
    public class Blocker
    {
        [XmlType("BlockerType")]
        public enum Type
        {
            BlockerCountryBush,
            BlockerCountryFence,
            BlockerCountryPumkin,
            BlockerCountryRock1,
            BlockerCountryRock2,
            BlockerCountryScarecrow,
            BlockerCountryTreeStump,
            BlockerMountainsBush,
            BlockerMountainsHole,
            BlockerMountainsRock1,
            BlockerMountainsRock2,
            BlockerTownBin,
            BlockerTownCone,
            BlockerJungleFlytrap,
            BlockerJungleHead,
            BlockerJungleTree
        }

        [XmlAttribute] public Type type;
        [XmlAttribute] public float position;
    }

    [System.Serializable]
    public class Lane
    {
        [XmlType("LaneType")]
        public enum Type
        {
            Street,
            Street2,
            Rails,
            Water,
            Lawn,
            SAFE,
            SafeCity1,
            SafeCity2,
            SafeDesert,
            RoadCountry,
            SafeCountry,
            RoadJungle,
            RoadJungleGrass,
            RoadJungleStone,
            RoadMountain1,
            RoadMountain2,
            RoadMountain3,
            RoadSwamp1,
            RoadSwamp2,
            RoadSwamp3,
            RoadTropics1,
            RoadTropics2,
            RoadTropics3,
            RoadTropics4
        }

        public enum Object
        {
            None,
            Car1,
            Car2,
            Motorbike,
            Ferrari,
            Truck,
            Train,
            Train2,
            Train3,
            Train4,
            RedCar,
            YellowCar,
            GreenCar,
            BlueCar,

            Zebra,
            Bull,
            HippoS,
            HippoM,
            HippoL,
            HippoXL,
            LogS,
            LogM,
            LogL,
            LogXL,

            Buffalo,
            Coyote,
            Horse,
            Horseb,
            Jaguar,
            Llama,
            Ostrich,
            Panther,
            Ram,
            Vulture,
            PinkCar
        }

        public enum Direction
        {
            Left,
            Right
        }

        [XmlAttribute] public Type type;
        /// <summary>
        /// The @ prefix lets the C# keywords double and object serve as field names; the XML
        /// attributes carry the plain names.
        /// </summary>
        [XmlAttribute] public bool @double;
        [XmlAttribute] public Object @object;
        [XmlAttribute] public int qty;
        [XmlAttribute] public Direction direction;
        [XmlAttribute] public float speed;

        [XmlIgnore] public List<float> positions;

        // Xml boilerplate
        [XmlElement("Objects")]
        public string Positions
        {
            // For positions {1.5, 3}, this builds " 1.5 3 ", with each value preceded by a space
            // and one trailing space added. A null or empty list gives null, so no Objects element
            // is written.
            get
            {
                string a = string.Empty;

                if (positions != null) foreach (var n in positions) a += " " + n;

                if (a.Length > 0) 
                {
                    a += " ";
                }
                else
                {
                    a = null;
                }

                return a;
            }
            set
            {
                // Splitting " 1.5 3 " on spaces yields "", "1.5", "3" and "". The length filter
                // drops the empty pieces, so leading, trailing or doubled spaces parse cleanly.
                var pieces = value.Split(' ');
                
                positions = (from s in pieces where s.Length > 0 select float.Parse(s)).ToList();
            }
        }

        [XmlIgnore] public List<CollectItem> collectibles;

        // Xml boilerplate
        [XmlArray("Collectibles"), XmlArrayItem("Item")]
        public List<CollectItem> Collectibles
        {
            // ShouldSerializeCollectibles keeps an empty list from writing an empty Collectibles
            // element; the same holds for Powerups, Obstacles and Blockers.
            get { return collectibles; }
            set { collectibles = value; }
        }
        /// <summary>
        /// The serializer calls this to decide whether to write Collectibles; null and empty lists
        /// both return false.
        /// </summary>
        public bool ShouldSerializeCollectibles() { return collectibles != null && collectibles.Count > 0; }

        [XmlIgnore] public List<PowerupItem> powerups;

        // Xml boilerplate
        [XmlArray("Powerups"), XmlArrayItem("Item")]
        public List<PowerupItem> Powerups
        {
            get { return powerups; }
            set { powerups = value; }
        }
        public bool ShouldSerializePowerups() { return powerups != null && powerups.Count > 0; }

		[XmlIgnore] public List<Obstacle> obstacles;

        // Xml boilerplate
        [XmlArray("Obstacles"), XmlArrayItem("Item")]
        public List<Obstacle> Obstacles
        {
            get { return obstacles; }
            set { obstacles = value; }
        }
        public bool ShouldSerializeObstacles() { return obstacles != null && obstacles.Count > 0; }

		[XmlIgnore] public List<Blocker> blockers;

        // Xml boilerplate
        [XmlArray("Blockers"), XmlArrayItem("Item")]
        public List<Blocker> Blockers
        {
            get { return blockers; }
            set { blockers = value; }
        }
        public bool ShouldSerializeBlockers() { return blockers != null && blockers.Count > 0; }
    }

}
