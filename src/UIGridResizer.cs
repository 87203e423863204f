using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes a grid's RectTransform to hold a number of items, so the scroll view around it scrolls
/// over exactly those rows.
/// </summary>
[RequireComponent(typeof(GridLayoutGroup))]
public class UIGridResizer : MonoBehaviour
{
    public void Resize(int itemCount)
    {
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
        RectTransform rect = GetComponent<RectTransform>();
        if (grid == null || rect == null)
            return;

        int columns = Mathf.Max(1, grid.constraintCount);
        int rows = (itemCount + columns - 1) / columns;
        Vector2 size = rect.sizeDelta;
        size.y = rows * grid.cellSize.y + Mathf.Max(0, rows - 1) * grid.spacing.y;
        rect.sizeDelta = size;
    }
}
