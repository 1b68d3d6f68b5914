/*
 * MonoBehaviour with empty Start and Update, so attaching it adds no behavior.
 */
using UnityEngine;

public class ZController : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
