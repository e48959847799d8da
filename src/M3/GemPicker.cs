using UnityEngine;

namespace M3
{
/// <summary>
/// Reads the mouse or the first touch to pick a gem and swap it with a neighbour: drag it past
/// the threshold toward the neighbour, or tap it and then tap the neighbour.
/// </summary>
public class GemPicker : MonoBehaviour
{
    public GemGrid gemGrid;

    // How far, in cells, a drag must go before it swaps.
    public float dragThreshold = 0.5f;

    private Gem pickedGem;
    private Vector3 pressPosition;
    private bool isDragging;

    private bool isLocked;
    private int lockedX;
    private int lockedY;

    /// <summary>
    /// Only the gem at this cell can be picked until Unlock.
    /// </summary>
    public void Lock(int x, int y)
    {
        isLocked = true;
        lockedX = x;
        lockedY = y;
        pickedGem = null;
    }

    public void Unlock()
    {
        isLocked = false;
    }

    void Awake()
    {
        if (gemGrid == null)
        {
            gemGrid = FindObjectOfType<GemGrid>();
        }
    }

    void OnDisable()
    {
        pickedGem = null;
        isDragging = false;
    }

    void Update()
    {
        if (gemGrid == null || PauseTracker.GetIsPaused() || Camera.main == null)
        {
            return;
        }

        bool isDown, isHeld, isUp;
        Vector3 screenPosition;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            isDown = touch.phase == TouchPhase.Began;
            isUp = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            isHeld = !isDown && !isUp;
            screenPosition = touch.position;
        }
        else
        {
            isDown = Input.GetMouseButtonDown(0);
            isHeld = Input.GetMouseButton(0);
            isUp = Input.GetMouseButtonUp(0);
            screenPosition = Input.mousePosition;
        }

        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);

        if (isDown)
        {
            OnPress(worldPosition);
        }
        else if (isHeld && isDragging)
        {
            OnDrag(worldPosition);
        }
        else if (isUp)
        {
            isDragging = false;
        }
    }

    private void OnPress(Vector3 worldPosition)
    {
        Gem gem = GetGemAt(worldPosition);

        // A tap on a neighbour of the gem picked before swaps the two.
        if (pickedGem != null && gem != null && !isDragging && pickedGem.IsAdjacentTo(gem))
        {
            Swap(pickedGem, gem);
            return;
        }

        if (gem != null && isLocked && !gem.IsAt(lockedX, lockedY))
        {
            gem = null;
        }

        pickedGem = gem;
        isDragging = gem != null;
        pressPosition = worldPosition;
    }

    private void OnDrag(Vector3 worldPosition)
    {
        Vector3 delta = worldPosition - pressPosition;
        float dx = delta.x / gemGrid.xSpacing;
        float dy = delta.y / gemGrid.ySpacing;

        if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) < dragThreshold)
        {
            return;
        }

        int x = pickedGem.GetGridX();
        int y = pickedGem.GetGridY();
        // Grid rows count downward while world y counts upward.
        if (Mathf.Abs(dx) >= Mathf.Abs(dy))
        {
            x += dx > 0 ? 1 : -1;
        }
        else
        {
            y += dy > 0 ? -1 : 1;
        }

        Gem other = gemGrid.GetGem(x, y);
        if (other != null)
        {
            Swap(pickedGem, other);
        }
        else
        {
            pickedGem = null;
            isDragging = false;
        }
    }

    private void Swap(Gem gemA, Gem gemB)
    {
        pickedGem = null;
        isDragging = false;
        gemGrid.Swap(gemA, gemB);
    }

    private Gem GetGemAt(Vector3 worldPosition)
    {
        int x, y;
        gemGrid.WorldToGridPosition(worldPosition, out x, out y);
        return gemGrid.GetGem(x, y);
    }
}
} /* namespace M3 */
