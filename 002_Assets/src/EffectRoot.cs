using UnityEngine;

public class EffectRoot : MonoBehaviour
{
    public static EffectRoot Instance;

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
