/*
 * Creates a child GameObject under parent that shows the given sprite, and returns the object
 * together with its SpriteRenderer in an Image3D.
 */
using UnityEngine;

public class ControlFactory
{
    /// <summary>
    /// 在 parent 下创建显示 sprite 的图片物体
    /// </summary>
    public static Image3D Create3DImage(Transform parent, Sprite sprite)
    {
        GameObject imageObject = new GameObject("Image3D");
        // The layer is copied from the parent so that cameras culling by layer treat the image
        // like its parent. The local transform is then reset so the image sits exactly on the
        // parent's origin.
        imageObject.layer = parent.gameObject.layer;
        imageObject.transform.parent = parent;
        imageObject.transform.localPosition = Vector3.zero;
        imageObject.transform.localRotation = Quaternion.identity;
        imageObject.transform.localScale = Vector3.one;

        SpriteRenderer spriteRenderer = imageObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;

        return new Image3D { Image = imageObject, Renderer = spriteRenderer };
    }
}
