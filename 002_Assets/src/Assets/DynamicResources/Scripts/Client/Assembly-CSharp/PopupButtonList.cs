using UnityEngine;

/// <summary>
/// A button that pops its list of buttons out and folds it back.
/// </summary>
public class PopupButtonList : MonoBehaviour
{
    public GameObject List;

    bool _isPop;

    /// <summary>
    /// Pops the list out or folds it back; true while it is out.
    /// </summary>
    public bool OnBtnPop()
    {
        _isPop = !_isPop;
        List.SetActive(_isPop);
        return _isPop;
    }
}
