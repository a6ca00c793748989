// Stand-in for 2D Toolkit (tk2d): tk2dSpriteCollectionData, a sprite collection asset; src only names the type.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
