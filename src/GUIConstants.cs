/*
 * Enumerates screen aspect ratios and the GUI's sound and music toggles.
 */
using UnityEngine;

public enum ASPECT_RATIO
{
	IPHONE,
	IPAD,
	IPHONE5,
	RATIO16_9,
	RATIO10_7,
	RATIO5_3,
	RATIO16_10,
	RATIO3_2,
	RATIO4_3
};



public enum GameSettingSwtichType
{
	None,
	Music,
	Sound
}
