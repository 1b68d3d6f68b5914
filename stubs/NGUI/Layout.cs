// Stand-in for the NGUI plug-in: the layout and scrolling components (UIGrid, UITable, UIScrollView,
// UIDragScrollView). Grids and tables place their active children; scroll views raise onDragStarted.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places its active children in fixed-size cells, in child order.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>Cells per line; 0 puts every child on one line.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Set to have the grid reposition at its next update.</summary>
    public bool repositionNow;

    private void Start()
    {
        Reposition();
    }

    private void Update()
    {
        if (repositionNow) Reposition();
    }

    public void Reposition()
    {
        repositionNow = false;
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int line = maxPerLine > 0 ? index / maxPerLine : 0;
            int cell = maxPerLine > 0 ? index % maxPerLine : index;
            float x = arrangement == Arrangement.Horizontal ? cell * cellWidth : line * cellWidth;
            float y = arrangement == Arrangement.Horizontal ? -line * cellHeight : -cell * cellHeight;
            child.localPosition = new Vector3(x, y, child.localPosition.z);
            index++;
        }
    }
}

/// <summary>Places its active children in rows and columns sized by their widgets.</summary>
public class UITable : MonoBehaviour
{
    /// <summary>Children per row; 0 puts every child on one row.</summary>
    public int columns = 1;
    public Vector2 padding = Vector2.zero;
    /// <summary>Orders the children before they are placed; child order when not set.</summary>
    public Comparison<Transform> onCustomSort;

    public void Reposition()
    {
        var children = new List<Transform>();
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf) children.Add(child);
        if (onCustomSort != null) Sort(children, onCustomSort);
        if (children.Count == 0) return;

        int cols = columns > 0 ? columns : children.Count;
        int rows = (children.Count + cols - 1) / cols;
        var colWidths = new float[cols];
        var rowHeights = new float[rows];
        for (int i = 0; i < children.Count; i++)
        {
            Vector2 size = Size(children[i]);
            colWidths[i % cols] = Mathf.Max(colWidths[i % cols], size.x);
            rowHeights[i / cols] = Mathf.Max(rowHeights[i / cols], size.y);
        }

        float y = 0f;
        for (int r = 0; r < rows; r++)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < children.Count; c++)
            {
                Transform child = children[r * cols + c];
                child.localPosition = new Vector3(x + padding.x, -(y + padding.y), child.localPosition.z);
                x += colWidths[c] + padding.x * 2f;
            }
            y += rowHeights[r] + padding.y * 2f;
        }
    }

    /// <summary>A stable insertion sort, which also bears comparisons that are not consistent.</summary>
    private static void Sort(List<Transform> items, Comparison<Transform> comparison)
    {
        for (int i = 1; i < items.Count; i++)
        {
            Transform item = items[i];
            int j = i - 1;
            while (j >= 0 && comparison(items[j], item) > 0)
            {
                items[j + 1] = items[j];
                j--;
            }
            items[j + 1] = item;
        }
    }

    /// <summary>The size of the child's widget, or of the first widget under it.</summary>
    private static Vector2 Size(Transform child)
    {
        UIWidget widget = child.GetComponent<UIWidget>();
        if (widget == null) widget = child.GetComponentInChildren<UIWidget>(true);
        return widget == null ? Vector2.zero : new Vector2(widget.width, widget.height);
    }
}

/// <summary>A scrollable area; it tells when a drag on it starts.</summary>
public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragStarted;

    private bool _pressed;
    private bool _dragging;

    internal void Press(bool pressed)
    {
        _pressed = pressed;
        _dragging = false;
    }

    internal void Drag()
    {
        if (!enabled || !_pressed || _dragging) return;
        _dragging = true;
        onDragStarted?.Invoke();
    }
}

/// <summary>Forwards the presses and drags on its object to a scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    private UIScrollView Target
    {
        get { return scrollView != null ? scrollView : GetComponentInParent<UIScrollView>(); }
    }

    private void OnPress(bool pressed)
    {
        UIScrollView target = Target;
        if (target != null) target.Press(pressed);
    }

    private void OnDrag(Vector2 delta)
    {
        UIScrollView target = Target;
        if (target != null) target.Drag();
    }
}
