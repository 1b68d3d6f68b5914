/*
 * Drives the loading screen that covers a scene change: it closes over the old scene, loads
 * NextScene asynchronously, then opens and removes itself. Start picks one of two closing modes
 * from the static canCloseCloud flag. Update moves a tank sprite and a fill bar, and it starts
 * LoadScene once another script sets canOpenCloud. OpenCloud waits for the tank to reach its end
 * marker before it destroys Root and runs the static callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class LoadingCloud : MonoBehaviour
{
    public static LoadingCloud Instance;
    /// <summary>
    /// Scene name passed to LoadLevelAsync in LoadScene; LoadScene also checks it to choose which
    /// panels to build afterward.
    /// </summary>
    public static string NextScene;
    /// <summary>
    /// Polled by Update: when it is true, LoadScene starts once and Update clears the flag again.
    /// </summary>
    public static bool canOpenCloud;


    public GameObject Radar;
    public GameObject Root;
    /// <summary>
    /// Guards Update so LoadScene is started at most once per instance.
    /// </summary>
    private bool isOpen;
    public GameObject radarSignal;
    public Image processFront;
    public Image tank;
    public GameObject tank_end;
    public GameObject tank_start;
    /// <summary>
    /// Units per second for the tank; Start replaces this initial value with one derived from the
    /// marker distance.
    /// </summary>
    private float speed = 5f;
    private float distance;
    private Vector3 originVector3;
    /// <summary>
    /// Load progress from 0 to 1 that decides whether the bar may pass 90%; LoadScene writes it
    /// from the async operation and OpenCloud forces it to 1.
    /// </summary>
    private float process;
    /// <summary>
    /// Chooses Start's mode. True runs CloseCloud, which begins loading after its fade. False runs
    /// CloseCloudNoOn, which waits for canOpenCloud. LoadScene sets it back to true after every
    /// load.
    /// </summary>
    public static bool canCloseCloud = true;

    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        isOpen = false;
        // Clears a request left from before this instance started, so loading begins only when
        // asked after Start.
        canOpenCloud = false;
        if (canCloseCloud)
        {
            CloseCloud();
        }
        else
        {
            CloseCloudNoOn();
        }
        // Span between the start and end markers. Dividing it by 5 makes the tank cross in five
        // seconds, which matches the bar's fill rate of 0.2 per second; markers at x = -200 and
        // 300 give a distance of 500 and a speed of 100.
        distance = -tank_start.transform.localPosition.x + tank_end.transform.localPosition.x;
        originVector3 = tank.rectTransform.localPosition;
        speed = distance / 5;
        processFront.fillAmount = 0;
        StartCoroutine("LoadTips");
    }


    /// <summary>
    /// After 0.1 s, picks a random tip key from the Data/Tips asset and shows it localized. The
    /// integer Random.Range excludes its upper bound, so the index stays in range. An empty array,
    /// or any exception while reading, hides the tip text.
    /// </summary>
    private IEnumerator LoadTips()
    {
        yield return new WaitForSeconds(0.1f);


        try
        {
            var reader = new DDayByteReader(Resources.Load<TextAsset>("Data/Tips"));
            var tips = reader.ReadArray();
            if (tips != null && tips.Length > 0)
            {
                TipText.text = DDayLocalization.GetString(tips[Random.Range(0, tips.Length)]);
                TipText.gameObject.SetActive(true);
            }
            else
            {
                TipText.gameObject.SetActive(false);
            }
        }
        catch
        {
            TipText.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Begins revealing the scene: it marks progress complete so Update lets the bar finish, stops
    /// and hides the radar pulse, waits for the tank to arrive, and plays the opening sound after
    /// half a second.
    /// </summary>
    public void OpenCloud()
    {
        process = 1f;
        if (GlobalContext.Current.WaitOtherPlayerInvade != null)
        {
            GlobalContext.Current.WaitOtherPlayerInvade.Clear();
        }

        iTween.Stop(radarSignal);
        Radar.SetActive(false);
        radarSignal.SetActive(false);
        StartCoroutine(OpenCloudComplete());
        StartCoroutine(PlaySound());

    }

    /// <summary>
    /// Rechecks every 0.1 s, by starting a fresh copy of itself, until the tank's world x reaches
    /// the end marker's. Then it hides this object, destroys Root, runs callback once and clears
    /// it, and frees unused assets.
    /// </summary>
    private IEnumerator OpenCloudComplete()
    {
        if (tank.transform.position.x < tank_end.transform.position.x)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(OpenCloudComplete());
        }
        else
        {
            yield return 0;
            gameObject.SetActive(false);
            DestroyImmediate(Root);
            Root = null;
            if (callback != null)
            {
                callback();
                callback = null;
            }
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }


    private IEnumerator PlaySound()
    {
        yield return new WaitForSeconds(0.5f);
        AudioManager.Current.PlaySound("Audio/OpenCloud", false, false);
    }

    public void CloseCloud()
    {
        gameObject.SetActive(true);
        AudioManager.Current.PlaySound("Audio/CloseCloud", false, false);

        // When the one-second fade completes, iTween sends the LoadScene message to this object,
        // so loading starts without waiting for canOpenCloud.
        iTween.FadeTo(tank.gameObject, iTween.Hash("alpha", 1f, "time", 1f, "oncomplete", "LoadScene", "oncompletetarget", this.gameObject));
    }

    public void CloseCloudNoOn()
    {
        gameObject.SetActive(true);
        Radar.SetActive(true);
        radarSignal.SetActive(true);
        // Pulses the signal between its current scale and 1.3 times one, back and forth each
        // second; no load is started here.
        iTween.ScaleTo(radarSignal, iTween.Hash(
            "scale", Vector3.one * 1.3f
            , "time", 1f
            , "looptype", iTween.LoopType.pingPong));

        iTween.FadeTo(tank.gameObject, iTween.Hash("alpha", 1f, "time", 1f));
    }

    /// <summary>
    /// Loads NextScene while copying its progress into process each frame. Root is kept with
    /// DontDestroyOnLoad so the cloud stays up across the switch until OpenCloud removes it. The
    /// home and world map scenes then get their panels built, and any other scene has all dynamic
    /// panels destroyed.
    /// </summary>
    public IEnumerator LoadScene()
    {

        AsyncOperation async = Application.LoadLevelAsync(NextScene);
        DontDestroyOnLoad(Root);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        while (!async.isDone)
        {

            process = async.progress;
            yield return new WaitForEndOfFrame();
        }
        canCloseCloud = true;
        if (NextScene == "HomeIslands")
        {
            yield return StartCoroutine(LoadCampus());

        }
        else if (NextScene == "WorldMap2D")
        {
            yield return StartCoroutine(LoadWorldMap());
        }
        else if (DynamicPanelController.Instance != null)
        {
            DynamicPanelController.Instance.DestroyAllPanel();
        }

    }



    /// <summary>
    /// Each panel is created under CommonRoot only when its static Instance is null, then
    /// initialized or loaded, so a panel that already exists is reused and refreshed.
    /// </summary>
    private IEnumerator LoadCampus()
    {
        yield return new WaitForEndOfFrame();

        if (UserInfoPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("UserInfo", CommonRoot.Instance.transform);
        }
        UserInfoPanel.Instance.Init();


        if (MainUIPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("MainUIPanel", CommonRoot.Instance.transform);
        }
        MainUIPanel.Instance.Load();


        if (BuildingShopPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("BuildingShopPanel", CommonRoot.Instance.transform);
        }
        BuildingShopPanel.Instance.Load();

        AndroidManager.Instance.GetProductDetails();

    }

    private IEnumerator LoadWorldMap()
    {
        yield return new WaitForEndOfFrame();

        if (UserInfoPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("UserInfo", CommonRoot.Instance.transform);
        }
        UserInfoPanel.Instance.Init();

        if (WorldMapUIPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WorldMapUI", CommonRoot.Instance.transform);
        }
        WorldMapUIPanel.Instance.Load();


        if (WorldLogPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WorldLogPanel", CommonRoot.Instance.transform);
        }
        WorldLogPanel.Instance.Load();


        if (WorldUIPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WorldUIPanel", CommonRoot.Instance.transform);
        }
        WorldUIPanel.Instance.Load();
        WorldUIPanel.Instance.CheckNewMessage();
        InputManager.Instance.SetMode(InputMode.WorldMap);


    }
    /// <summary>
    /// One-shot action that OpenCloudComplete runs after Root is destroyed and then sets to null.
    /// </summary>
    public static System.Action callback;
    // Update is called once per frame
    void Update()
    {
        if (canOpenCloud && !isOpen)
        {
            StartCoroutine("LoadScene");
            isOpen = true;
            canOpenCloud = false;
        }
        // Moves the tank and the fill together until the bar is full. Both pause while the fill is
        // above 0.9 and process is at most 0.99: a fill of 0.92 with process 0.5 stops, while a
        // fill of 0.85 keeps moving.
        if (processFront.fillAmount < 1)
        {
            if (processFront.fillAmount > 0.9f && process <= 0.99f)
            {
                return;
            }
            tank.rectTransform.localPosition += new Vector3(speed * Time.deltaTime, 0);
            processFront.fillAmount += 0.2f * Time.deltaTime;

        }



    }

    /// <summary>
    /// Shows the tip chosen by LoadTips.
    /// </summary>
    public Text TipText;
}
