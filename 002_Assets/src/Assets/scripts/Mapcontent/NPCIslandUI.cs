/*
 * Places an avatar, instantiated from a Resources prefab, just above its own game object on Start.
 * On request it adds a resource icon under that avatar, picked by a code taken from another
 * object's name. showResource relies on Start having already created selfui, because every icon is
 * parented to it.
 */
using UnityEngine;

public class NPCIslandUI : MonoBehaviour{

	public GameObject selfui;

	// Use this for initialization
	void Start () {
		selfui=(GameObject)Instantiate(Resources.Load("Prefabs/worldmapisland/UI/NPCAva"));
		selfui.transform.position=this.gameObject.transform.position+new Vector3(0,0.5f,-0.01f);
		selfui.transform.localScale=new Vector3(0.7f,0.7f,0.7f);
		// Assigning transform.parent keeps the world position set above, so the avatar stays
		// offset from this object while following it.
		selfui.transform.parent=this.gameObject.transform;
		selfui.name="NPCAvatar";
	}

	public void showResource(GameObject o)
	{
		Debug.Log(IslandNameHelper.nameInfo(o.name).Substring(2));
		// The characters after the first two of IslandNameHelper.nameInfo choose the icon, "0" to
		// "3"; any other value adds nothing, and a result shorter than two characters makes
		// Substring throw.
		switch(IslandNameHelper.nameInfo(o.name).Substring(2))
		{
		case "0":
			GameObject gold=new GameObject();
			gold.transform.parent=selfui.transform;
			// Only this case positions the icon from the avatar's parent, this object, and shrinks
			// it to 0.2; the other cases use the avatar's own position.
			gold.transform.position=gold.transform.parent.transform.parent.position+new Vector3(0,0,-0.005f);
			SpriteRenderer goldsr=gold.AddComponent<SpriteRenderer>();
			goldsr.sprite=Resources.Load<Sprite>("Images/UI/WorldMapScene/npc_1");
			goldsr.transform.localScale=new Vector3(0.2f,0.2f,0.2f);
			break;
		case "1":
			GameObject wood =new GameObject();
			wood.transform.parent=selfui.transform;
			wood.transform.position=wood.transform.parent.position+new Vector3(0,0,-0.005f);
			SpriteRenderer woodsr=wood.AddComponent<SpriteRenderer>();
			woodsr.sprite=Resources.Load<Sprite>("Images/UI/ui_wood");
			break;
		case "2":
			GameObject stone =new GameObject();
			stone.transform.parent=selfui.transform;
			stone.transform.position=stone.transform.parent.position+new Vector3(0,0,-0.005f);
			SpriteRenderer stonesr=stone.AddComponent<SpriteRenderer>();
			stonesr.sprite=Resources.Load<Sprite>("Images/UI/ui_stone");
			break;
		case "3":
			GameObject iron =new GameObject();
			iron.transform.parent=selfui.transform;
			iron.transform.position=iron.transform.parent.position+new Vector3(0,0,-0.005f);
			SpriteRenderer ironsr=iron.AddComponent<SpriteRenderer>();
			ironsr.sprite=Resources.Load<Sprite>("Images/UI/ui_iron");
			break;
		}
	}

	// Update is called once per frame
	void Update () {

	}
}
