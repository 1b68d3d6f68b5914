/*
 * Moves its GameObject over Duration seconds along a quadratic Bezier curve arcing up toward a
 * target, then invokes a callback once. StartMove captures the start and control point, and Update
 * advances the motion each frame.
 */
using System;
using UnityEngine;

/// <summary>
/// Flies its object along a curve to a target object, then calls back.
/// </summary>
public class BezierMove : MonoBehaviour
{
    public float Duration = 0.8f;

    Transform _target;
    Action _onArrive;
    Vector3 _start;
    Vector3 _control;
    float _time;
    bool _moving;

    public void StartMove(GameObject target, Action onArrive)
    {
        _target = target.transform;
        _onArrive = onArrive;
        _start = transform.position;
        // The control point is the midpoint lifted by half the distance: start and target 4 units
        // apart give a point 2 units up.
        _control = (_start + _target.position) / 2 + Vector3.up * Vector3.Distance(_start, _target.position) / 2;
        _time = 0;
        _moving = true;
    }

    void Update()
    {
        if (!_moving)
        {
            return;
        }

        _time += Time.deltaTime;
        float t = Mathf.Clamp01(_time / Duration);
        // The target position is read every frame, so a moving target is still reached at t = 1.
        transform.position = (1 - t) * (1 - t) * _start + 2 * (1 - t) * t * _control + t * t * _target.position;
        if (t >= 1)
        {
            _moving = false;
            if (_onArrive != null)
            {
                _onArrive();
            }
        }
    }
}
