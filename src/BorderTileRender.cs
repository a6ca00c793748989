/*
 * Draws decorative edges around a board tile by switching on child SpriteRenderers, in two
 * independent passes. RenderBorder compares the tile with the neighbour tile data passed in. On a
 * filled tile it lights static outer edges, and on an empty one it lights inner corners.
 * RenderValidTargetBorder makes the same kind of test against the board manager's
 * ItemValidTileCoord grid and also starts a flashing animation. Both passes only ever enable
 * renderers, so ResetValidTargetBorder is the way back: it fades the valid-target sprites, and 0.2
 * seconds later DelayDisableRenderer hides them.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScenes;
using GameScenes.Data.Board;

public class BorderTileRender : MonoBehaviour
{
    /// <summary>
    /// Outer valid-target edge and corner sprites. RenderValidTargetBorder enables them around a
    /// non-empty valid tile on each side whose neighbour is not valid.
    /// </summary>
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_Top;
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_Bottom;
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_Left;
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_Right;
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_TopLeft;
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_TopRight;
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_BottomLeft;
    [SerializeField]
    private SpriteRenderer ValidTarget_Outer_BottomRight;

    /// <summary>
    /// Inner corner sprites. RenderValidTargetBorder enables them when the tile is empty or not
    /// valid but two orthogonal neighbours are valid.
    /// </summary>
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_Top;
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_Bottom;
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_Left;
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_Right;
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_TopLeft;
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_TopRight;
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_BottomLeft;
    [SerializeField]
    private SpriteRenderer ValidTarget_Inner_BottomRight;

    /// <summary>
    /// Background highlight, shown only for a non-empty valid tile. DelayDisableRenderer turns it
    /// off directly, apart from the group loop.
    /// </summary>
    [SerializeField]
    private SpriteRenderer ValidTarget_bg;

    /// <summary>
    /// Enables border sprites found by path under "BorderGrp" and never disables any, so sprites
    /// lit by an earlier call stay lit. A neighbour counts as open when it is absent from
    /// surroundTiles (Find returns null) or is an empty tile. isEmptyTile returns false for null,
    /// which is why each test checks null first.
    /// </summary>
    public void RenderBorder(GenericBoardTileData currentTile, List<GenericBoardTileData> surroundTiles)
    {
        // Neighbours are matched by grid position with y growing downward, so "top" is y - 1. Each
        // Find scans the whole list, and if two tiles share a position the first match in list
        // order wins.
        GenericBoardTileData topTile = surroundTiles.Find(t => t.PositionInBoard.y == currentTile.PositionInBoard.y - 1 && t.PositionInBoard.x == currentTile.PositionInBoard.x);
        GenericBoardTileData topLeftTile = surroundTiles.Find(t => t.PositionInBoard.y == currentTile.PositionInBoard.y - 1 && t.PositionInBoard.x == currentTile.PositionInBoard.x - 1);
        GenericBoardTileData topRightTile = surroundTiles.Find(t => t.PositionInBoard.y == currentTile.PositionInBoard.y - 1 && t.PositionInBoard.x == currentTile.PositionInBoard.x + 1);
        GenericBoardTileData bottomTile = surroundTiles.Find(t => t.PositionInBoard.y == currentTile.PositionInBoard.y + 1 && t.PositionInBoard.x == currentTile.PositionInBoard.x);
        GenericBoardTileData bottomLeftTile = surroundTiles.Find(t => t.PositionInBoard.y == currentTile.PositionInBoard.y + 1 && t.PositionInBoard.x == currentTile.PositionInBoard.x - 1);
        GenericBoardTileData bottomRightTile = surroundTiles.Find(t => t.PositionInBoard.y == currentTile.PositionInBoard.y + 1 && t.PositionInBoard.x == currentTile.PositionInBoard.x + 1);
        GenericBoardTileData leftTile = surroundTiles.Find(t => t.PositionInBoard.x == currentTile.PositionInBoard.x - 1 && t.PositionInBoard.y == currentTile.PositionInBoard.y);
        GenericBoardTileData rightTile = surroundTiles.Find(t => t.PositionInBoard.x == currentTile.PositionInBoard.x + 1 && t.PositionInBoard.y == currentTile.PositionInBoard.y);


        // A filled tile gets outer edges on its open sides, while an empty tile instead gets inner
        // corners where filled neighbours meet.
        if (!isEmptyTile(currentTile))
        {
            if (topTile == null || isEmptyTile(topTile))
            {
                var borderTop = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderTop").GetComponent<SpriteRenderer>();
                borderTop.renderer.enabled = true;

                // A top corner needs the side, the top and the diagonal all to be open. For
                // example, with top and left open but the top-left tile filled, only the top and
                // left edges show and the corner stays off.
                if (leftTile == null || isEmptyTile(leftTile))
                {
                    if (topLeftTile == null || isEmptyTile(topLeftTile))
                    {
                        var borderTopLeft = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderTopLeft").GetComponent<SpriteRenderer>();
                        borderTopLeft.renderer.enabled = true;
                    }
                }

                if (rightTile == null || isEmptyTile(rightTile))
                {
                    if (topRightTile == null || isEmptyTile(topRightTile))
                    {
                        var borderTopRight = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderTopRight").GetComponent<SpriteRenderer>();
                        borderTopRight.renderer.enabled = true;
                    }
                }
            }

            if (bottomTile == null || isEmptyTile(bottomTile))
            {
                // Objective tiles never get the bottom edge, though their bottom corners and side
                // edges follow the usual rules.
                if (!(currentTile is ObjectiveBoardTile))
                {
                    var borderBottom = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderBottom").GetComponent<SpriteRenderer>();
                    borderBottom.renderer.enabled = true;
                }
                // Unlike the top corners, a left neighbour missing from the list is enough on its
                // own to light this corner. The diagonal matters only when the left tile exists
                // and is empty.
                if (leftTile == null || (isEmptyTile(leftTile) && (bottomLeftTile == null || isEmptyTile(bottomLeftTile))))
                {
                    var borderBottomLeft = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderBottomLeft").GetComponent<SpriteRenderer>();
                    borderBottomLeft.renderer.enabled = true;
                }
                if (rightTile == null || (isEmptyTile(rightTile) && (bottomRightTile == null || isEmptyTile(bottomRightTile))))
                {
                    var borderBottomRight = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderBottomRight").GetComponent<SpriteRenderer>();
                    borderBottomRight.renderer.enabled = true;
                }
            }
            if (leftTile == null || isEmptyTile(leftTile))
            {
                var borderLeft = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderLeft").GetComponent<SpriteRenderer>();
                borderLeft.renderer.enabled = true;
            }
            if (rightTile == null || isEmptyTile(rightTile))
            {
                var borderRight = gameObject.transform.FindChild("BorderGrp/BorderOuter/BorderRight").GetComponent<SpriteRenderer>();
                borderRight.renderer.enabled = true;
            }
        }
        else
        {
            // Inner corners test only the two orthogonal neighbours; the diagonal tile is not
            // consulted. For example, an empty tile with filled tiles above and to the left gets
            // the inner top-left corner.
            if (topTile != null && !isEmptyTile(topTile))
            {
                if (leftTile != null && !isEmptyTile(leftTile))
                {
                    var borderTopLeft = gameObject.transform.FindChild("BorderGrp/BorderInner/BorderTopLeft").GetComponent<SpriteRenderer>();
                    borderTopLeft.renderer.enabled = true;
                }
                if (rightTile != null && !isEmptyTile(rightTile))
                {
                    var borderTopRight = gameObject.transform.FindChild("BorderGrp/BorderInner/BorderTopRight").GetComponent<SpriteRenderer>();
                    borderTopRight.renderer.enabled = true;
                }
            }
            if (bottomTile != null && !isEmptyTile(bottomTile))
            {
                if (leftTile != null && !isEmptyTile(leftTile))
                {
                    var borderBottomLeft = gameObject.transform.FindChild("BorderGrp/BorderInner/BorderBottomLeft").GetComponent<SpriteRenderer>();
                    borderBottomLeft.renderer.enabled = true;
                }
                if (rightTile != null && !isEmptyTile(rightTile))
                {
                    var borderBottomRight = gameObject.transform.FindChild("BorderGrp/BorderInner/BorderBottomRight").GetComponent<SpriteRenderer>();
                    borderBottomRight.renderer.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Reads the board manager's ItemValidTileCoord grid at the tile position plus the given
    /// offsets, indexed row first as [y, x], with positions cast to int. A target column or row
    /// outside 0 to 8 returns false before indexing. For example, a tile at x = 0 with offsetX = -1
    /// reaches -1, so its off-board neighbour counts as not valid.
    /// </summary>
    private bool GetItemValidTileValue(GenericBoardTileData tile, int offsetY, int offsetX)
    {
        if (tile.PositionInBoard.x + offsetX < 0 || tile.PositionInBoard.x + offsetX >= 9)
        {
            return false;
        }
        if (tile.PositionInBoard.y + offsetY < 0 || tile.PositionInBoard.y + offsetY >= 9)
        {
            return false;
        }

        return GameSceneManager.boardManager.ItemValidTileCoord[(int)tile.PositionInBoard.y + offsetY, (int)tile.PositionInBoard.x + offsetX];
    }

    /// <summary>
    /// The flag for the current tile comes from the caller, while the eight neighbour flags come
    /// from the grid, so the tile's own grid cell is not read here. Offsets are passed to
    /// GetItemValidTileValue as (y, x).
    /// </summary>
    public void RenderValidTargetBorder(GenericBoardTileData currentTile, bool isValidTile)
    {
        bool topValidTileValue = GetItemValidTileValue(currentTile, -1, 0);

        bool topLeftValidTileValue = GetItemValidTileValue(currentTile, -1, -1);

        bool topRightValidTileValue = GetItemValidTileValue(currentTile, -1, 1);

        bool bottomValidTileValue = GetItemValidTileValue(currentTile, 1, 0);

        bool bottomLeftValidTileValue = GetItemValidTileValue(currentTile, 1, -1);

        bool bottomRightValidTileValue = GetItemValidTileValue(currentTile, 1, 1);

        bool leftValidTileValue = GetItemValidTileValue(currentTile, 0, -1);

        bool rightValidTileValue = GetItemValidTileValue(currentTile, 0, 1);

        // Outer edges appear only on a non-empty valid tile. Any other tile, including an empty
        // tile marked valid, falls through to the inner-corner branch.
        if (!isEmptyTile(currentTile) && isValidTile)
        {
            ValidTarget_bg.renderer.enabled = true;


            if (!topValidTileValue)
            {
                ValidTarget_Outer_Top.renderer.enabled = true;
                ValidTarget_Outer_Top.animation.Play("validtarget_border_flashing");
                // A corner needs both the adjoining side and the diagonal to be invalid. So along
                // a straight run of the valid area's edge the corners stay off, and they appear
                // only where the outline turns.
                if (!leftValidTileValue && !topLeftValidTileValue)
                {
                    ValidTarget_Outer_TopLeft.renderer.enabled = true;
                    ValidTarget_Outer_TopLeft.animation.Play("validtarget_border_flashing");
                }
                if (!rightValidTileValue && !topRightValidTileValue)
                {
                    ValidTarget_Outer_TopRight.renderer.enabled = true;
                    ValidTarget_Outer_TopRight.animation.Play("validtarget_border_flashing");
                }
            }
            if (!bottomValidTileValue)
            {
                ValidTarget_Outer_Bottom.renderer.enabled = true;
                ValidTarget_Outer_Bottom.animation.Play("validtarget_border_flashing");
                if (!leftValidTileValue && !bottomLeftValidTileValue)
                {
                    ValidTarget_Outer_BottomLeft.renderer.enabled = true;
                    ValidTarget_Outer_BottomLeft.animation.Play("validtarget_border_flashing");
                }

                if (!rightValidTileValue && !bottomRightValidTileValue)
                {
                    ValidTarget_Outer_BottomRight.renderer.enabled = true;
                    ValidTarget_Outer_BottomRight.animation.Play("validtarget_border_flashing");
                }
            }

            if (!leftValidTileValue)
            {
                ValidTarget_Outer_Left.renderer.enabled = true;
                ValidTarget_Outer_Left.animation.Play("validtarget_border_flashing");
            }

            if (!rightValidTileValue)
            {
                ValidTarget_Outer_Right.renderer.enabled = true;
                ValidTarget_Outer_Right.animation.Play("validtarget_border_flashing");
            }
        }
        else
        {
            // Inner corners show where two valid orthogonal neighbours meet at this tile. The
            // diagonal flags read above are not used in this branch.
            if (topValidTileValue)
            {
                if (leftValidTileValue)
                {
                    ValidTarget_Inner_TopLeft.renderer.enabled = true;
                    ValidTarget_Inner_TopLeft.animation.Play("validtarget_border_flashing");
                }
                if (rightValidTileValue)
                {
                    ValidTarget_Inner_TopRight.renderer.enabled = true;
                    ValidTarget_Inner_TopRight.animation.Play("validtarget_border_flashing");
                }
            }
            if (bottomValidTileValue)
            {
                if (leftValidTileValue)
                {
                    ValidTarget_Inner_BottomLeft.renderer.enabled = true;
                    ValidTarget_Inner_BottomLeft.animation.Play("validtarget_border_flashing");
                }
                if (rightValidTileValue)
                {
                    ValidTarget_Inner_BottomRight.renderer.enabled = true;
                    ValidTarget_Inner_BottomRight.animation.Play("validtarget_border_flashing");
                }
            }
        }
    }

    /// <summary>
    /// Looks up "ValidTargetBorderGrp" by name and plays "legacy_fade_out" on each SpriteRenderer
    /// beneath it. GetComponentsInChildren called without arguments skips inactive children.
    /// </summary>
    public void ResetValidTargetBorder()
    {
        var validTargetBorderGrp = gameObject.transform.FindChild("ValidTargetBorderGrp");
        var allSpriteRenderer = validTargetBorderGrp.GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < allSpriteRenderer.Length; i++)
        {
            if (allSpriteRenderer[i].renderer)
            {
                allSpriteRenderer[i].animation.Play("legacy_fade_out");
            }

        }

        // Invoke takes the method by its string name, so renaming DelayDisableRenderer would break
        // this call without a compile error. The 0.2 second delay gives the fade time to play
        // before the renderers go off.
        Invoke("DelayDisableRenderer", 0.2f);
    }

    /// <summary>
    /// Runs 0.2 seconds after ResetValidTargetBorder and hides the background and every
    /// SpriteRenderer found under the group. It repeats the child search rather than reusing the
    /// earlier array.
    /// </summary>
    private void DelayDisableRenderer()
    {
        ValidTarget_bg.renderer.enabled = false;

        var validTargetBorderGrp = gameObject.transform.FindChild("ValidTargetBorderGrp");

        var allSpriteRenderer = validTargetBorderGrp.GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < allSpriteRenderer.Length; i++)
        {
            if (allSpriteRenderer[i].renderer)
            {
                allSpriteRenderer[i].renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Both EmptyBoardTile and EmptyBlockBoardTile count as empty. Any other type, and null, count
    /// as not empty.
    /// </summary>
    private bool isEmptyTile(GenericBoardTileData tile)
    {
        return tile is EmptyBoardTile || tile is EmptyBlockBoardTile;
    }
}
