/*
 * Item base class that hands its runtime behaviour to an ItemFlow. Activate asks the board manager
 * to allow the item and only then starts the flow; Update and ProcessInput are forwarded to the
 * flow unchanged.
 */
using UnityEngine;
using GameScenes.Utils.Board;

public class ItemWithFlow : Inventory.Item
{
    /// <summary>
    /// Set by subclasses; every member below assumes it is not null.
    /// </summary>
    public ItemFlow     flow            { get; protected set; }

    public virtual bool Activate()
    {
        BoardManager bm = GameScenes.GameSceneManager.boardManager;

        if (!bm.TryActivateItem(this))
            return false;

        flow.Activate();
        return true;
    }

    public override bool Update()
    {
        return flow.Update();
    }

    public override bool ProcessInput(Vector2 touch, Ray ray, Vector2? swipeDir = null)
    {
        return flow.ProcessInput(touch, ray, swipeDir);
    }
}
