/*
 * Keeps a grid-space position for a GameObject and mirrors it onto the Transform's local position
 * through GridCoordinate. Init must run first, because both the setter and SyncPosition write
 * through the cached _transform.
 */
using UnityEngine;

public class GridTransform : MonoBehaviour
{
    [SerializeField]
    private Vector3 position;
    public Vector3 Position
    {
        get
        {
            return position;
        }
        set
        {
            position = value;
            SyncPosition();
        }
    }

    public Vector2 PositionXZ
    {
        get
        {
            return new Vector2(Position.x, Position.z);
        }
    }

    private Transform _transform;

    public void Init()
    {
        _transform = GetComponent<Transform>();
        Position = GridCoordinate.Instance.Local2Grid(_transform.localPosition);
    }

    public void SyncWorldPosition(Vector3 pos)
    {
        _transform.position = pos;
        // The grid position is derived from localPosition after the world move, so the parent's
        // transform is taken into account.
        Position = GridCoordinate.Instance.Local2Grid(_transform.localPosition);
    }

    public void SyncPosition()
    {
        var localPos = GridCoordinate.Instance.Grid2Local(Position);
        _transform.localPosition = localPos;
    }
}
