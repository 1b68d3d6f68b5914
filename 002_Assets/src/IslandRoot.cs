/*
 * Exposes the scene's IslandRoot component through a static Instance set in Awake.
 */
using UnityEngine;

public class IslandRoot : MonoBehaviour
{
    public static IslandRoot Instance;



    void Awake()
    {
        Instance = this;
    }
}
