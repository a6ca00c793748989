/*
 * Each time it is enabled, shows one randomly chosen object from Variations and hides the rest,
 * turns itself to a random whole-degree z angle from 0 to 359, and moves itself up by 35 times
 * Main.APP_SCALE.
 */
using UnityEngine;

public class SpiritPowder_Variations : MonoBehaviour
{
    [SerializeField]
    private GameObject[] Variations;

    void OnEnable()
    {
        for ( int i = 0; i < Variations.Length; i++)
        {
            Variations[i].SetActive( false );
        }
        var index = Random.Range(0, Variations.Length);
        Variations[ index ].SetActive( true );

        transform.localEulerAngles = new Vector3(0,0, Random.Range(0, 360));
        transform.position = new Vector3(transform.position.x, transform.position.y + 35 * Main.APP_SCALE, transform.position.z );
    }
}
