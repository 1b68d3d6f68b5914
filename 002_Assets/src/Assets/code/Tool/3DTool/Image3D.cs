using UnityEngine;

/// <summary>
/// 场景中的一张图片：Image 为承载的物体，Renderer 为其精灵渲染器
/// </summary>
public class Image3D
{
    public GameObject Image;
    /// <summary>
    /// Expected to be the sprite renderer of Image; nothing here enforces that.
    /// </summary>
    public SpriteRenderer Renderer;
}
