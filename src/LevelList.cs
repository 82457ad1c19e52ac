/*
 * Wraps LevelData entries so XmlSerializer can read and write them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class LevelList {
    /// <summary>
    /// Entries appear as repeated Level elements with no wrapper element.
    /// </summary>
    [XmlElement("Level")]
    public List<LevelData> list;
}
