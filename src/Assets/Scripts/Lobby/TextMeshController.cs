using System;
using UnityEngine;

/// <summary>
/// The game's text label: the tk2d text mesh controller of its object, which also tells when its text was committed.
/// </summary>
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
