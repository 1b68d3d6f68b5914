/*
 * Shows a resource icon flying to a destination object, with a "+count" label whose TweenColor
 * runs from the given color to a fully transparent copy of it. The icon's motion comes from a
 * BezierMove component added at runtime that targets des. When the move ends, the caller's
 * callback runs and the card destroys itself.
 */
using UnityEngine;

public class FlyResourceCard : MonoBehaviour {
    public UISprite Icon;
    public UILabel Count;

    public void Load(GameObject des, Color color, string name, int count, System.Action callback, bool showCount = true) {
        Color end = color;
        end.a = 0;
        Icon.spriteName = name;
        Count.color = color;
        Count.gameObject.GetComponent<TweenColor>().from = color;
        Count.gameObject.GetComponent<TweenColor>().to = end;
        Count.text = "+" + count.ToString();
        Count.gameObject.SetActive(showCount);
        // The callback is invoked without a null check, so it must not be null. It runs before
        // Destroy is requested.
        System.Action action = () => {
            callback();
            Destroy(this.gameObject);
        };
        Icon.gameObject.AddComponent<BezierMove>().StartMove(des, action);
    }
}
