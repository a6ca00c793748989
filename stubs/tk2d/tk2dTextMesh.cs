// Stand-in for 2D Toolkit (tk2d): tk2dTextMesh, a text label. No mesh is built in this stand-in; the text is kept.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	string _text = "";

	public string text {
		get { return _text; }
		set { _text = value ?? ""; }
	}

	/// <summary>Applies pending changes to the mesh; there is no mesh to rebuild here.</summary>
	public void Commit()
	{
	}
}
