/*
 * Spins the object about its local z axis by Speed degrees per second.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour 
{
    public float Speed;
    private Transform _trans;

	private void Start () 
    {
        _trans = transform;
	}

	private void Update () 
    {
        _trans.Rotate(0, 0, Time.deltaTime * Speed);
	}
}
