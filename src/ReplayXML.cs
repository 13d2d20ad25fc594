/*
 * Serializes replay snapshots to XML as a snapShotXMLs element with one snapShot element each.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("ReplayXML")]
public class ReplayXML
{
    [XmlArray("snapShotXMLs")]
    [XmlArrayItem("snapShot")]
    public List<snapShot> m_arSnapshots = new List<snapShot>();
}
