using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// On/off option switch: a Button2DSwitch bound to its setting kind.
	/// </summary>
	public class Switch : Button2DSwitch
	{
	}
}
