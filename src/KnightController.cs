using System.Collections;
using UnityEngine;

/// <summary>
/// A piece in the scene: places and walks it, and keeps its Knight in step with the board.
/// </summary>
public class KnightController : MonoBehaviour
{
    public float walkTime = 0.5f;

    public bool isSelected { get; private set; }
    public bool isWalking { get; private set; }
    public Vector2 cellPosition => knight.cellPosition;

    private static KnightController selected;

    private Knight knight;
    private GameController gameController;

    public void Initialize(int x, int y, Faction faction, KnightType type)
    {
        gameController = GameObject.Find("/Board").GetComponent<GameController>();
        knight = new Knight(new Vector2(x, y), faction, type, this);
        transform.position = WorldPoint(knight.cellPosition);
    }

    /// <summary>
    /// The centre of a cell in world units; GameController.OnTouchUp maps it back to the same cell.
    /// </summary>
    private static Vector3 WorldPoint(Vector2 cell)
    {
        return new Vector3((cell.x - 3) * 0.78f, (cell.y - 3) * 0.8f + 0.1f, 0);
    }

    public Knight GetKnightData()
    {
        return knight;
    }

    /// <summary>
    /// Returns true when the piece is selected now; selecting it unselects the piece selected before.
    /// </summary>
    public bool ToggleSelect()
    {
        if (isSelected)
        {
            Unselect();
            return false;
        }

        if (selected)
        {
            selected.Unselect();
        }
        selected = this;
        isSelected = true;
        gameController.Highlight(this);

        return true;
    }

    public void Unselect()
    {
        isSelected = false;
        gameController.RemoveHighlight();
    }

    /// <summary>
    /// The Knight moves at once, the piece walks there; false when the Knight may not go to the cell.
    /// </summary>
    public bool MoveTo(Vector2 cell, bool endTurn)
    {
        if (!knight.CanMoveTo(cell))
        {
            return false;
        }

        Unselect();
        knight.MoveTo(cell);
        StartCoroutine(Walk(WorldPoint(cell), endTurn));

        return true;
    }

    private IEnumerator Walk(Vector3 target, bool endTurn)
    {
        isWalking = true;
        Vector3 start = transform.position;
        for (float time = 0; time < walkTime; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, target, time / walkTime);
            yield return null;
        }
        transform.position = target;
        isWalking = false;

        gameController.EndOfKnightMovement(this);
        if (endTurn)
        {
            gameController.EndOfTurn();
        }
    }

    public void Hit(KnightController target)
    {
        Destroy(target.gameObject);
    }
}
