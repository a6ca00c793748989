/*
 * Serializable sound entries that pair a name with an audio clip; subclasses add a common or
 * adventure sound enum.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BaseSFX
{
	public string Name;
	public AudioClip Audio;
}
[System.Serializable]
public class CommonSFX : BaseSFX
{
	public COMMON_SOUNDS SFXEnum;
}
[System.Serializable]
public class AdventureSFX : BaseSFX
{
	public ADVENTURE_SOUNDS SFXEnum;
}
