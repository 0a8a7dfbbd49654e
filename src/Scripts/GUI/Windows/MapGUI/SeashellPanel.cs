/*
 * Shows a seashell count by activating that many objects in order, and raises OnAnimationFinished
 * for derived classes that animate.
 */
using System;
using UnityEngine;

public class SeashellPanel : MonoBehaviour
{
    public event Action OnAnimationFinished;

    [SerializeField]
    protected GameObject[] _seashellsGameObject;

    protected int _seashells;

    public virtual void Init(int seashells, bool newMode = false)
    {
        _seashells = seashells;

        RefreshSeashellsNow(seashells);
    }

    /// <summary>
    /// With five objects, a value of 2 activates the first two; values above the length activate
    /// all of them.
    /// </summary>
    protected void RefreshSeashellsNow(int seashells)
    {
        for (int i = 0; i < _seashellsGameObject.Length; i++)
        {
            _seashellsGameObject[i].SetActive(i < seashells);
        }
    }

    protected void FireOnAnimationFinishedEvent()
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished();
        }
    }

    /// <summary>
    /// There is no animation here, so callers never wait.
    /// </summary>
    public virtual bool IsAnimationReady()
    {
        return true;
    }
}
