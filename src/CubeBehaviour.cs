/*
 * Puts a pooled cube back to its default look whenever the spawn pool spawns or despawns it. Start
 * caches the animator, body, eye variants, effects, flip helper and shadow minion once. ResetCube
 * restores scale, position, rotation, colours, effect visibility and facing on each of them, and
 * skips any part that has not been found yet.
 */
using UnityEngine;

using PathologicalGames;

public class CubeBehaviour : MonoBehaviour
{
    Animator animator;
    SpriteRenderer body;
    SpriteRenderer[] eyesRenderer;
    Transform shiningEffect;
    SpriteRenderer glowEffect;
    SpriteRenderer blurEffect;

    CubeFlipHelper flipHelper;
    protected ShadowMinionBehaviour shadowMinion;

    protected virtual void Start()
    {
        animator = GetComponentInChildren<Animator>();
        body = transform.FindChild("Anim/Sprite/body").GetComponent<SpriteRenderer>();
        eyesRenderer = new SpriteRenderer[]{
            transform.FindChild("Anim/Sprite/cube_eyes").GetComponent<SpriteRenderer>(),
            transform.FindChild("Anim/Sprite/cube_eyes_happy").GetComponent<SpriteRenderer>(),
            transform.FindChild("Anim/Sprite/cube_eyes_sad").GetComponent<SpriteRenderer>()
        };

        shiningEffect = transform.FindChild("Anim/ShiningEffect");

        glowEffect = transform.FindChild("Anim/Glow").GetComponent<SpriteRenderer>();
        blurEffect = transform.FindChild("Anim/Blur").GetComponent<SpriteRenderer>();
        flipHelper = transform.FindChild("Anim").GetComponent<CubeFlipHelper>();
        shadowMinion = transform.GetComponent<ShadowMinionBehaviour>();
    }

    /// <summary>
    /// OnSpawned and OnDespawned are the messages sent by the PathologicalGames pool; both reset,
    /// so a reused cube starts from the default look.
    /// </summary>
    void OnSpawned(SpawnPool pool)
    {
        ResetCube();
    }

    void OnDespawned(SpawnPool pool)
    {
        ResetCube();
    }

    /// <summary>
    /// Makes the eyes white instead of black on reset; it is set per prefab in the inspector.
    /// </summary>
    [SerializeField] private bool whiteEyes = false;
    protected virtual void ResetCube()
    {
        if (animator)
        {
            animator.transform.localScale = Vector3.one;
            animator.transform.localPosition = Vector3.zero;
            animator.transform.localEulerAngles = Vector3.zero;
        }

        if (body)
        {
            body.gameObject.SetActive(true);
            // The body is tinted opaque black on reset.
            Color color = new Color(0, 0, 0, 1);
            body.color = color;
        }

        if (eyesRenderer != null && eyesRenderer.Length > 0)
        {
            foreach (SpriteRenderer eyes in eyesRenderer)
            {
                if (eyes.name.Contains("eyes"))
                {
                    // Only the plain eyes stay visible, and the happy and sad variants are hidden.
                    if (eyes.name.Contains("sad") || eyes.name.Contains("happy"))
                    {
                        eyes.gameObject.SetActive(false);
                    }
                    else
                    {
                        eyes.gameObject.SetActive(true);
                    }

                    Color color = whiteEyes ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 1);
                    eyes.color = color;
                    eyes.transform.localScale = Vector3.one;
                    eyes.transform.localEulerAngles = Vector3.zero;
                }
            }
        }

        if (shiningEffect)
        {
            // GetComponentsInChildren includes the ShiningEffect root itself, so the whole effect
            // object is hidden, not only its children.
            Transform[] shines = shiningEffect.GetComponentsInChildren<Transform>();
            foreach (Transform shine in shines)
            {
                shine.gameObject.SetActive(false);
            }
        }

        if (glowEffect != null)
        {
            Color c = glowEffect.color;
            // Glow is reset to a faint alpha of 0.21 at scale 25, and blur to fully transparent
            // white at scale 1.2.
            c.a = 0.21f;
            glowEffect.color = c;
            glowEffect.transform.localScale = new Vector3(25, 25, 1);
        }

        if (blurEffect != null)
        {
            Color c = Color.white;
            c.a = 0;
            blurEffect.color = c;
            blurEffect.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        }

        if (flipHelper != null)
        {
            flipHelper.Flip(1);
        }

        if(shadowMinion != null)
        {
            // The minion wake-up is called twice per reset, the same as in the EaterShadowMinion
            // override.
            for(int i =0; i < 2; i++)
            {
                shadowMinion.WakeUpMinion();
            }
        }
    }
}
