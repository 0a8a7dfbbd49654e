/*
 * Wraps a tk2d text mesh that it finds on Awake, and raises OnCommited after each base Commit so
 * listeners can react to new text.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class TextMeshController : TextMeshControllerTk2d
{
    public event Action OnCommited;

    private void Awake()
    {
        TextMesh = GetComponent<tk2dTextMesh>();
        TryFindTextMesh();
    }

    public override void Commit()
    {
        base.Commit();
        if (OnCommited != null)
        {
            OnCommited();
        }
    }
}
