/*
 * Fills one troop row of an enemy log with a sprite and three ready-made strings for the level,
 * deployed count and destroyed count.
 */
using UnityEngine;

public class EnemyLogTroopCard : MonoBehaviour {

    public UI2DSprite Sprite;
    public UILabel Level;
    public UILabel Deployed;
    public UILabel Destroyed;

    public void Load(string name, string level, string deployed, string destroyed, Sprite sprite) {
        Sprite.sprite2D = sprite;
        Level.text = level;
        Deployed.text = deployed;
        Destroyed.text = destroyed;
    }
}
