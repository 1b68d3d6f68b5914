// Stand-in for the NGUI plug-in: the widgets (UIWidget, UILabel, UISprite, UI2DSprite). They hold what
// the game sets on them; nothing is drawn.
using UnityEngine;

/// <summary>Base of the drawn NGUI elements: a tint and a size in pixels.</summary>
public class UIWidget : MonoBehaviour
{
    private Color _color = Color.white;
    private int _width = 100;
    private int _height = 100;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public int width
    {
        get { return _width; }
        set { _width = Mathf.Max(0, value); }
    }

    public int height
    {
        get { return _height; }
        set { _height = Mathf.Max(0, value); }
    }
}

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
    private string _text = string.Empty;

    public string text
    {
        get { return _text; }
        set { _text = value ?? string.Empty; }
    }
}

/// <summary>A widget showing a sprite of an atlas by name, possibly partly filled.</summary>
public class UISprite : UIWidget
{
    private float _fillAmount = 1f;

    public string spriteName { get; set; }

    public float fillAmount
    {
        get { return _fillAmount; }
        set { _fillAmount = Mathf.Clamp01(value); }
    }
}

/// <summary>A widget showing a Unity sprite.</summary>
public class UI2DSprite : UIWidget
{
    public Sprite sprite2D { get; set; }

    /// <summary>Sizes the widget to its sprite's pixels.</summary>
    public void MakePixelPerfect()
    {
        if (sprite2D == null) return;
        Rect rect = sprite2D.rect;
        Texture2D texture = sprite2D.texture;
        float w = rect.width > 0f ? rect.width : texture != null ? texture.width : 0f;
        float h = rect.height > 0f ? rect.height : texture != null ? texture.height : 0f;
        width = Mathf.RoundToInt(w);
        height = Mathf.RoundToInt(h);
    }
}
