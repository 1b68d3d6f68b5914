/*
 * Places an island's icon and name text around a screen anchor and rescales them as the camera
 * zooms. Init records the camera's orthographic size and the original scales, and turns the
 * offsets from the parent's local space into world space. IslandInfoModel sets Position, and each
 * LateUpdate FixPosition scales the offsets and sizes by the ratio of the starting orthographic
 * size to the current one. A click forwards the target island to the world scene controller.
 */
using UnityEngine;
using System.Globalization;

public class IslandsUI : MonoBehaviour {
    public Transform targetTransform;
    public Transform iconTransform;
    public Transform textTransform;
    public UISprite bgSprite;
    public UISprite iconSprite;
    public UISprite outOfDateSprite;
    public UILabel nameLabel;
    public UILabel leveLabel;
    public WorldSceneController worldSceneController;

    public Transform mTransform;

    public Vector3 iconMoveOffset = new Vector3(0,70,0);
    public Vector3 textMoveOffset = new Vector3(0, -30, 0);

    public float iconScaleRate = 1.0f;
    public float textScaleRate = 0.8f;

    private float originSize;
    private Vector3 originIconScale;
    private Vector3 originTextScale;
    public Vector3 Position;
    public string InvadeName;

    public virtual void Init(Transform _targetTransform,string invadeName, int level)
    {
        mTransform = transform;
        InvadeName = invadeName;
        originSize = Camera.main.orthographicSize;
        originIconScale = iconTransform.localScale;
        originTextScale = textTransform.localScale;
        targetTransform = _targetTransform;
        nameLabel.text = InvadeName;
        leveLabel.text = level.ToString(CultureInfo.InvariantCulture);

        // MultiplyVector applies the parent's rotation and scale but not its position, so the
        // offsets stay relative to Position.
        iconMoveOffset = transform.parent.localToWorldMatrix.MultiplyVector(iconMoveOffset);
        textMoveOffset = transform.parent.localToWorldMatrix.MultiplyVector(textMoveOffset);
    }

    public virtual void ChangeInfo(string invadeName,int level)
    {
        InvadeName = invadeName;
        nameLabel.text = InvadeName;
        leveLabel.text = level.ToString(CultureInfo.InvariantCulture);
    }
    
    public virtual void LateUpdate()
    {
        if (targetTransform == null)
        {
            return;
        }

        FixPosition();
    }

    public virtual void OnButtonClick()
    {
        if (worldSceneController == null)
        {
            return;
        }

        worldSceneController.SetSelection(targetTransform.gameObject);
    }

    private void FixPosition()
    {
        // With originSize 10 and a current size of 5 the ratio is 2: the offsets double, the icon
        // scales by 1+(2-1)*1.0 = 2 and the text by 1+(2-1)*0.8 = 1.8, while a rate of zero would
        // keep that size fixed.
        iconTransform.position = Position + iconMoveOffset * (originSize / Camera.main.orthographicSize);
        textTransform.position = Position + textMoveOffset * (originSize / Camera.main.orthographicSize);

        iconTransform.localScale = originIconScale * (1 + (originSize / Camera.main.orthographicSize - 1) * iconScaleRate);
        textTransform.localScale = originTextScale * (1 + (originSize / Camera.main.orthographicSize - 1) * textScaleRate);

        if (iconTransform.localScale.x >= 1.0f)
        {
            iconSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }
}
