/*
 * Sets each material's texture scale to 1×1, then scrolls the main texture vertically by one
 * texture height per second of game time.
 */
using UnityEngine;

public class UVAnimation : MonoBehaviour
{
    float offsetX;
    float offsetY;
    Vector2 singleTexSize;

    void Start()
    {
        singleTexSize = new Vector2(1, 1);
        foreach (var material in renderer.materials)
        {
            material.mainTextureScale = singleTexSize;
        }
    }

    void Update()
    {
        offsetY += Time.deltaTime;
        foreach (var material in renderer.materials)
        {
            material.SetTextureOffset("_MainTex", new Vector2(0, offsetY));
        }
    }
}
