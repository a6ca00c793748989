/*
 * Tracks whether a beacon has been lit by a cube of its matching type and swaps its animation
 * stage to match.
 */
using UnityEngine;

public class BeaconBehaviour : MonoBehaviour
{
    public bool IsActivated { get; protected set; }
    public CubeType CubeTypeToMatch;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public bool TryActivate( CubeType matchedCubeType ) 
    {
		// A second activation is refused until Reset, as is any cube type other than
		// CubeTypeToMatch.
		if ( IsActivated || matchedCubeType != CubeTypeToMatch ) 
		{
			return false;
		}
		IsActivated = true;
		transform.FindChild ( "Anim" ).GetComponent<Animation> ().Play ( "BeaconStage2" );

		return true;
    }

	public void Reset ()
	{
		IsActivated = false;
		transform.FindChild ( "Anim" ).GetComponent<Animation> ().Play ( "BeaconStage1" );
	}
}
