using UnityEngine;

/// <summary>
/// Shows a text key in the current language on the Text of its object.
/// The key is Text when set, else the Text's own content at start.
/// </summary>
public class LocalizationText : MonoBehaviour
{
    private string _key;

    public string Text
    {
        get { return _key; }
        set
        {
            _key = value;
            Refresh();
        }
    }

    private void Start()
    {
        if (_key == null)
        {
            _key = GetComponent<UnityEngine.UI.Text>().text;
        }
        Refresh();
    }

    private void Refresh()
    {
        GetComponent<UnityEngine.UI.Text>().text = DDayLocalization.GetString(_key);
    }
}
