/*
 * Plain XML-serializable data for one tutorial prefab: its position, position kind, name and scene
 * object.
 */
using UnityEngine;
using System.Xml.Serialization;

public class TutorialPrefabData
{
#pragma warning disable 0649
    public Vector3 Position;
	public TutorialPrefabPositionType PositionType;
	/// <summary>
	/// The scene Transform is left out of XML.
	/// </summary>
	[XmlIgnore]
	public Transform PrefabObject;
	
	public string Name = string.Empty;
#pragma warning restore 0649
}
