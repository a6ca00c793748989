using UnityEngine;

namespace TALLANOR
{
	/// <summary>
	/// Plain labelled button: a Button2D with nothing added, the base of the shop buttons.
	/// </summary>
	public class Button : Button2D
	{
	}
}
