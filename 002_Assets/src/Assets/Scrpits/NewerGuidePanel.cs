/*
 * A tutorial overlay that points a bobbing arrow at a UI element, a 3D world object or any given
 * object. StartGuide clones the target into this panel and copies card data onto the clone, and
 * Update then keeps the clone on the original's position and scale every frame. Start3DGuide
 * projects a world object into UI space and shows SpecialSprite there, while StartGuideOnlyForPos
 * attaches the arrow to the target itself. Each start call first runs StopBeforeGuide if a guide
 * is already showing, which hides the panel, takes the arrow back and destroys the clone;
 * beforeGuide tracks whether a guide is active.
 */
using UnityEngine;

public class NewerGuidePanel : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it refers to the most recently awoken panel.
	/// </summary>
	public static NewerGuidePanel Instance;

	public GameObject Target;//keep for tutoiral
	public GameObject Arrow;
	public GameObject SpecialSprite;

	/// <summary>
	/// Clone of Target made only by StartGuide and destroyed by StopBeforeGuide; null during 3D and
	/// position-only guides.
	/// </summary>
	GameObject target;//for drag
	bool beforeGuide = false;
	
	void Awake(){
		Instance = this;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The clone exists only after StartGuide, so the other guide types skip the tracking.
		if(Target == null || target == null)
		{
			return;
		}

		target.transform.position = Target.transform.position;
		target.transform.localScale = Target.transform.localScale;//为了竖排滚动Item的时候和列表滚动速度一致
	}

	
	/// <summary>
	/// Hands the guided 3D object to WorldSceneController as the selection and hides the marker
	/// sprite.
	/// </summary>
	public void OnSpecialEvent()
	{
		//放在tween结束的话，如果界面被打开，相当于没有touch操作，会导致切地图相机缩小无法还原。
		GameObject go = Target;
		Camera.main.GetComponent<WorldSceneController>().SetSelection(go);
		SpecialSprite.SetActive(false);
	}
	
	public void Start3DGuide(GameObject _target,Vector3 offset){
		if(beforeGuide == true)
		{
			StopBeforeGuide();
		}
		
		beforeGuide = true;
		Target = _target;
		
		// Screen point from the main camera is turned back into world space through the UI camera,
		// and z is zeroed so the sprite sits in the UI plane.
		Vector3 pos = Camera.main.WorldToScreenPoint(Target.transform.position);
		pos.z = 0;
		Vector3 temp2 = UICamera.mainCamera.ScreenToWorldPoint(pos);
		temp2.z = 0;
		SpecialSprite.transform.position = temp2;
		SpecialSprite.SetActive(true);
		
		//箭头
		Arrow.transform.parent = SpecialSprite.transform;
		Arrow.transform.localPosition = offset;
		Arrow.transform.localScale = new Vector3(2, 2, 2);
		// Assumes Arrow carries a TweenPosition; it bobs 30 units upward from the offset over 0.6
		// seconds.
		TweenPosition tween = Arrow.GetComponent<TweenPosition>();
		tween.from = Arrow.transform.localPosition;
		tween.to = Arrow.transform.localPosition + new Vector3(0,30,0);
		tween.duration = 0.6f;

		base.gameObject.SetActive(true);
		
	}
	
	public void StartGuide(GameObject _target, Vector3 offset){
		if(beforeGuide == true)
		{
			StopBeforeGuide();
		}
		
		SpecialSprite.SetActive(false);
		
		beforeGuide = true;
		Target = _target;
		
		//按钮
		target = (GameObject)Object.Instantiate(Target);
		target.transform.parent = transform;
		target.transform.position = Target.transform.position;
		target.transform.localScale = Target.transform.localScale;
		target.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		// These checks are separate ifs, but currentLeader holds one value, so at most one helper
		// runs.
		if(GlobalContext.Current.currentLeader == LeaderType.BuildTower
			||GlobalContext.Current.currentLeader == LeaderType.BuildShip)
		{
			SetBuildTowerGuide();
		}
		if(GlobalContext.Current.currentLeader == LeaderType.BuildArmy)
		{
			SetBuildArmy();
		}
		if(GlobalContext.Current.currentLeader == LeaderType.LoadArmy)
		{
			SetLoadArmy();
		}

		//箭头
		Arrow.transform.parent = target.transform;
		Arrow.transform.localPosition = offset;
		Arrow.transform.localScale = new Vector3(1, 1, 1);
		TweenPosition tween = Arrow.GetComponent<TweenPosition>();
		tween.from = Arrow.transform.localPosition;
		tween.to = Arrow.transform.localPosition + new Vector3(0,30,0);
		tween.duration = 0.6f;

		
		base.gameObject.SetActive(true);
		
	}
	
	/// <summary>
	/// Leaves Target unchanged and creates no clone, so Update does no tracking for this guide.
	/// </summary>
	public void StartGuideOnlyForPos(GameObject _target, Vector3 offset){
		if(beforeGuide == true)
		{
			StopBeforeGuide();
		}
		
		beforeGuide = true;
		Arrow.transform.parent = _target.transform;
		Arrow.transform.localPosition = offset;
		Arrow.transform.localScale = new Vector3(1, 1, 1);
		TweenPosition tween = Arrow.GetComponent<TweenPosition>();
		tween.from = Arrow.transform.localPosition;
		tween.to = Arrow.transform.localPosition + new Vector3(0,30,0);
		tween.duration = 0.6f;

		base.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Does nothing unless a guide is active, so calling it twice is harmless; the arrow returns to
	/// this panel at the origin with scale 1.
	/// </summary>
	public void StopBeforeGuide(){
		if(beforeGuide == true)
		{
			beforeGuide = false;
			
			base.gameObject.SetActive(false);
			Arrow.transform.parent = transform;
			Arrow.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			Arrow.transform.localScale = new Vector3(1, 1, 1);
			if(target != null)
			{
				Object.Destroy(target);
			}
			target = null;

		}
	}
	
	private void SetBuildTowerGuide(){
		// Copies only when the original has a BuildingShopCard, and expects the clone to have one
		// too since it was instantiated from Target.
		if(Target.GetComponent<BuildingShopCard>() != null)
		{
			BuildingShopCard transform = target.GetComponent<BuildingShopCard>();
			BuildingShopCard shopCard = Target.GetComponent<BuildingShopCard>();
			transform.data = shopCard.data;
			transform.callback = shopCard.callback;
		}
	}
	
	private void SetBuildArmy() {
		// Copies only at leader step 4; at other steps the clone keeps whatever Instantiate gave
		// it.
		if(GlobalContext.Current.GetLeaderStep()==4)
		{
			TrainningCard transform = target.GetComponent<TrainningCard>();
			TrainningCard card = Target.GetComponent<TrainningCard>();
			transform.type = card.type;
			transform.properties = card.properties;
			transform.callback = card.callback;
			transform.reinForceCallback = card.reinForceCallback;
			transform.canTrainning = card.canTrainning;
		}
	}
	
	private void SetLoadArmy() {
		if(GlobalContext.Current.GetLeaderStep()==4)
		{
			TrainningCard transform = target.GetComponent<TrainningCard>();
			TrainningCard card = Target.GetComponent<TrainningCard>();
			transform.type = card.type;
			transform.properties = card.properties;
			transform.callback = card.callback;
			transform.reinForceCallback = card.reinForceCallback;
			transform.canTrainning = card.canTrainning;
		}
	}
}
