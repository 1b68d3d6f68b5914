/*
 * Keeps an island's NGUI label over the island on screen by projecting the island's world position
 * through the main camera into the UI camera during each LateUpdate. This work is skipped while
 * the camera's size and position stay unchanged, and the label is hidden once it sits well off
 * screen.
 */
using UnityEngine;

public class IslandInfoModel : MonoBehaviour
{
    public string JsonFilename;

    public int CurrentLevel;

    public int[] CurrentLoot;

    public int Medal;

    public int Diamond;
    [HideInInspector]
    public MapIslandsInfo islandsInfo;
    [HideInInspector]
    public IslandsUI islandsUi;
    [HideInInspector]
    public Transform mTransform;

    private float oldOriginSize = 0;
    private Vector3 oldCarmeraPos;



    void Awake()
    {
        mTransform = this.transform;
    }

    public void Init()
    {
        // Zeroing the cached camera state forces the next LateUpdate to reposition the label.
        oldOriginSize = 0.0f;
        oldCarmeraPos = new Vector3(0.0f, 0.0f, 0.0f);
    }

    void LateUpdate()
    {
        if (islandsUi == null)
            return;

        if (oldOriginSize.Equals(Camera.main.orthographicSize) && oldCarmeraPos == Camera.main.transform.position)
            return;

        oldOriginSize = Camera.main.orthographicSize;
        oldCarmeraPos = Camera.main.transform.position;

        var screenPoint = Camera.main.WorldToScreenPoint(mTransform.position);
        screenPoint.z = 0.0F;

        var labelPos = UICamera.mainCamera.ScreenToWorldPoint(screenPoint);
        // Lerp with t of 1 returns labelPos unchanged.
        labelPos = Vector3.Lerp(mTransform.position, labelPos, 1.0f);
        islandsUi.Position = labelPos;
        if (islandsUi.mTransform != null)
        {
            islandsUi.mTransform.position = labelPos;
        }

        // The visible range is the screen plus a 100-unit margin, centred on zero: at 1920 wide, x
        // must lie within -1010 to 1010, and outside that range the label is hidden.
        float width = Screen.width + 100.0f;
        if (islandsUi.mTransform != null)
        {
            labelPos = islandsUi.mTransform.localPosition;
        }
        if (labelPos.x < -width * 0.5f || labelPos.x > width * 0.5f)
        {
            islandsUi.gameObject.SetActive(false);
            return;
        }
        float height = Screen.height + 100.0f;
        if (labelPos.y < -height * 0.5f || labelPos.y > height * 0.5f)
        {
            islandsUi.gameObject.SetActive(false);
            return;
        }

        if (!islandsUi.gameObject.activeSelf)
        {
            islandsUi.gameObject.SetActive(true);
        }

    }
}
