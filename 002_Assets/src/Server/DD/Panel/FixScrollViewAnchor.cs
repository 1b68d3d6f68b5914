using UnityEngine;

/// <summary>
/// On a grid inside a scroll view: some frames after the grid's content changed, lays the grid out again
/// and puts the scroll view back where it started.
/// </summary>
public class FixScrollViewAnchor : MonoBehaviour
{
    public int countDown;

    Transform _scrollView;
    Vector3 _origin;

    void Start()
    {
        _scrollView = transform.parent;
        _origin = _scrollView.localPosition;
    }

    void Update()
    {
        if (countDown <= 0)
        {
            return;
        }

        countDown--;
        if (countDown == 0)
        {
            GetComponent<UIGrid>().Reposition();
            _scrollView.localPosition = _origin;
        }
    }
}
