/*
 * Keeps the live wait panel in a static Instance from Awake until Delete, and shows or hides its
 * GameObject on request.
 */
using UnityEngine;
public class WaitPanel : PanelCommon {

    public static WaitPanel Instance;

	private void Awake()
	{
		Instance = this;
	}

	public override void Delete()
	{
		base.Delete();
		Instance = null;
	}

    public void Load(){
        Show();
        gameObject.SetActive(true);
    }

    public void SetActive(bool activeSelf)
    {
        gameObject.SetActive(activeSelf);
    }
}
