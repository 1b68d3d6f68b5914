/*
 * Fills one high-score row from a HighScoreModel, turning each field into text and shading the
 * background by rank parity.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HighScoreController : MonoBehaviour {
	
	public Image Bg;
	public Text No;
	public Text Name;
	public Text Count;
	public Text Level;
	public Button ButtonVisit;

	public void SetInfo(HighScoreModel _highScoreModel){
		No.text = _highScoreModel.No.ToString();
		Name.text = _highScoreModel.Name.ToString();
		Count.text = _highScoreModel.Count.ToString();
		Level.text = _highScoreModel.Level.ToString();
		// Even ranks get a fully transparent background and odd ranks get alpha 38 of 255, so rank
		// 3 is shaded.
		if(_highScoreModel.No %2 == 0){
			Bg.color = new Color32(32, 12, 12, 0);;
		}else{
			Bg.color = new Color32(32, 12, 12, 38);;
		}
		
	}

	public void UpdateStatus(){
	}

	void Refresh(int type){
		
	}

	void OnGetClick(){
		
	}
}
