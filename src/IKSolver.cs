/*
 * Forwards Unity's OnAnimatorIK callback, with its layer index, to any onIKSolve subscribers.
 */
using UnityEngine;
using System;

public class IKSolver : MonoBehaviour
{
    public event Action<int> onIKSolve;

    void OnAnimatorIK(int layerIndex)
    {
        if (onIKSolve != null)
        {
            onIKSolve(layerIndex);
        }
    }
}
