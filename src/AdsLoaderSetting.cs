/*
 * Plain data holder for ad configuration: a default ad name, plus lists of ad loaders, integers
 * for skipped loaders, and ad settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


public class AdsLoaderSetting
{
	public string defaultAdsName = "LostCubes";
	
	public List<AdsLoader> adsLoaderList = new List<AdsLoader>();
	
	public List<int> skipAdsLoaderList = new List<int>();
	
	public List<AdsSetting> adsSettings = new List<AdsSetting>();
}
