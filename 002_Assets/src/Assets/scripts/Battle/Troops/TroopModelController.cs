/*
 * Holds an Animator reference that only this class can assign.
 */
using UnityEngine;

public class TroopModelController : MonoBehaviour
{
    /// <value>The troop animator.</value>
    public Animator troopAnimator { get; private set; }
}
