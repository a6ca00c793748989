/*
 * Pooled wall view that restores its appearance each time the spawn pool spawns or despawns it.
 * The animator's scale goes back to 2.5, 2.5, 1, and every sprite under Anim is reactivated and
 * recoloured.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;

public class WallBehaviour : MonoBehaviour {
	Animator animator;
	List<SpriteRenderer> spriteRenderer;

	// Use this for initialization
	void Start () 
	{
		// Anim must be a child of this transform, or Start throws.
		animator = GetComponentInChildren<Animator>();
		spriteRenderer = transform.FindChild("Anim").GetComponentsInChildren<SpriteRenderer>().ToList();
	}

	void OnSpawned(SpawnPool pool)
	{
		ResetCube();
	}

	void OnDespawned(SpawnPool pool)
	{
		ResetCube();
	}

	private void ResetCube() 
	{
		// Reset scaling also.
		if ( animator )
		{
			animator.transform.localScale = new Vector3(2.5f, 2.5f, 1);
		}
		// Both fields stay unset until Start runs, so these checks skip the reset before then.
		if ( spriteRenderer != null )
		{
			foreach ( SpriteRenderer renderer in spriteRenderer )
			{
				renderer.gameObject.SetActive(true);
				// The colour is set to opaque white.
				Color newColor = new Color(1,1,1,1);
				renderer.color = newColor;
			}
		}
	}

}
