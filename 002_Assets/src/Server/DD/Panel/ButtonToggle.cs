/*
 * Tabs are the ButtonToggle siblings under one parent. A click on an unselected tab unselects
 * every other sibling tab, which swaps its background to NormalSprite and hides its Content, and
 * then selects this one.
 */
using UnityEngine;

/// <summary>
/// A tab button: selecting it shows its content and unselects the other tabs beside it.
/// </summary>
public class ButtonToggle : MonoBehaviour
{
    public GameObject Content;
    public UISprite Background;
    public string SelectedSprite;
    public string NormalSprite;

    bool _isSelected;

    public void Select()
    {
        _isSelected = true;
        Background.spriteName = SelectedSprite;
        Content.SetActive(true);
    }

    public void UnSelect()
    {
        _isSelected = false;
        Background.spriteName = NormalSprite;
        Content.SetActive(false);
    }

    void OnClick()
    {
        // _isSelected starts false, so until Select is called the first click always runs;
        // clicking the selected tab does nothing.
        if (_isSelected)
        {
            return;
        }

        foreach (Transform sibling in transform.parent)
        {
            ButtonToggle toggle = sibling.GetComponent<ButtonToggle>();
            if (toggle != null && toggle != this)
            {
                toggle.UnSelect();
            }
        }
        Select();
    }
}
