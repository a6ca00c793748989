/*
 * Per-cube settings, read as a list: each CubeConfig has a name, behaviour flags, combine and
 * blast scores, layer and swap names, and its state list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using JsonFx.Json;

/// <summary>
/// Cubes config data.
/// </summary>
public class CubesConfigData
{
    public List<CubeConfig> cubesConfig;
}

/// <summary>
/// Cubes configuration.
/// </summary>
public class CubeConfig
{
    /// <summary>
    /// Name is read from an XML attribute; the other public fields map to child elements.
    /// </summary>
    [XmlAttribute]
    public string Name;
    public bool IsMovable = false;    
    public bool IsDesCombine = false;
    public bool IsDesCombineRd = false;
    public bool IsDesBlast = false;
    public bool IsDesBlastRd = false;
    public bool IsBlockBlast = false;
    public bool IsEmitBlastRd = false;    

    public int CombineScore = 0;
    public int BlastScore = 0;
    /// <summary>
    /// Has no initializer, so it is 0 unless the data sets it.
    /// </summary>
    public int ThresholdOffsetForPickup;

    public string TileLayer;
    public string DestroySwap;
    public List<ObjectState> MainStateList;
}
