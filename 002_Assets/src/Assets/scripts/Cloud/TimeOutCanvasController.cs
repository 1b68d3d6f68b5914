/*
 * Fills the connection-error dialog's title, description and button with localized text when it
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeOutCanvasController : MonoBehaviour
{
	public Text titleText;
	public Text desText;
	public Text btnText;
	void Start()
	{
		titleText.text = DDayLocalization.GetString("Connection error");
		desText.text = DDayLocalization.GetString("Unable to connect with the server. Check your internet connection and try again.");
		btnText.text = DDayLocalization.GetString("Reload game");
	}

}
