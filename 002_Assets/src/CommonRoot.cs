using UnityEngine;

public class CommonRoot : MonoBehaviour
{
    public static CommonRoot Instance;

    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
