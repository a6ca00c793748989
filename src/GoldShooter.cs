/*
 * Launches gold piece prefabs as 2D physics bodies under this transform and tracks them so that
 * ClearGold can destroy every one. The Space key also triggers a launch.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoldShooter : MonoBehaviour
{
    [SerializeField]
    private Transform GoldPrefab;
    [SerializeField]
    private Vector2 MinForce;
    [SerializeField]
    private Vector2 MaxForce;

    private List<Transform> goldStacks;

    // Use this for initialization
    private void Start()
    {
        goldStacks = new List<Transform>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            MakeGold();
        }
    }

    public void MakeGold()
    {
        Transform goldStack = Instantiate(GoldPrefab, Vector3.zero, Quaternion.identity) as Transform;
        goldStack.SetParent(transform, false);
        // The force on each axis is drawn independently between MinForce and MaxForce.
        Vector2 force = new Vector2
                        (
                            Random.Range(MinForce.x, MaxForce.x),
                            Random.Range(MinForce.y, MaxForce.y)
                        );

        var rigidBody = goldStack.GetComponent<Rigidbody2D>();
        // Gravity and launch force are scaled together by Main.APP_SCALE.
        rigidBody.gravityScale *= Main.APP_SCALE;
        rigidBody.AddForce(force * Main.APP_SCALE);

        goldStacks.Add(goldStack);
    }

    public void ClearGold()
    {
        // The list is created in Start, so a call made before Start does nothing.
        if (goldStacks == null) return;

        foreach (Transform stack in goldStacks)
        {
            Destroy(stack.gameObject);
        }

        goldStacks.Clear();
    }
}
