/*
 * Singleton whose Show and Hide switch its own GameObject, calling SetActive only when the active
 * state actually changes.
 */
using UnityEngine;

public class DisablePanel : MonoBehaviour
{
    public static DisablePanel Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Show()
    {
        if(!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }
    }
}
