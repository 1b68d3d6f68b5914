/*
 * Raises `InputFiedObject` by 40 units on the first click and lowers it again when editing ends.
 * `isClick` pairs the two moves so the offset is applied at most once, and `OnEnable` resets it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputNamePanel : MonoBehaviour,IPointerClickHandler
{
    public GameObject InputFiedObject;

    private bool isClick;

    void OnEnable()
    {
        isClick = false;
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (!isClick)
        {
            isClick = true;
            Vector3 pos = InputFiedObject.transform.position;
            pos.y += 40;
            InputFiedObject.transform.position = pos;
        }
    }

    public void OnEndEdit(string value)
    {
        if (isClick)
        {
            Vector3 pos = InputFiedObject.transform.position;
            pos.y -= 40;
            InputFiedObject.transform.position = pos;

            isClick = false;
        }
    }
}
