/*
 * At start, adds a click-sound listener to this object's Button; does nothing if the object has no
 * Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClick : MonoBehaviour
{
    void Start()
    {
        var button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() =>
            {
                AudioManager.Current.PlayButtonClickSound();
            });
        }
    }
}
