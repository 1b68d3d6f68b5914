/*
 * Load sets the icon and shows either the new tag or an "x"-prefixed count, keeping the type, a
 * description object and a callback. OnBtnDes runs the callback when one was given, then writes
 * that type's localized building name into the description's label, moves the description onto
 * this card and shows it.
 */
using System;
using UnityEngine;

/// <summary>
/// A building that the upgrade unlocks, on the building upgrade panel; a click shows its name.
/// </summary>
public class UnLockCard : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Count;
    public GameObject NewTag;

    int _type;
    GameObject _description;
    Action _callback;

    public void Load(bool isNew, int count, string iconName, int type, GameObject description, Action callback)
    {
        _type = type;
        _description = description;
        _callback = callback;
        Icon.spriteName = iconName;
        NewTag.SetActive(isNew);
        Count.text = "x" + count;
        Count.gameObject.SetActive(!isNew);
    }

    public void OnBtnDes()
    {
        if (_callback != null)
        {
            _callback();
        }
        _description.GetComponentInChildren<UILabel>().text = DDayLocalization.GetString(NetworkDataAcquisition.BuildingsConfigs[_type].Name);
        _description.transform.position = transform.position;
        _description.SetActive(true);
    }
}
