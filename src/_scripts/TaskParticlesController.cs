/*
 * Pools particle objects made up front in Init, launches one per EmmitParticle from a field cell
 * toward a world-space target, and moves each in Update at a fixed speed. On arrival the particle
 * returns to the pool and its callback gets the task type. With the pool empty the callback fires
 * at once, so the caller's count still changes without a visible flight. Init must run before any
 * emit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskParticlesController : MonoBehaviour
{
    private const float SPEED = 750f;
    private const float PARTICLE_DEPTH = -10f;

    public GameObject ParticlePrefab;

    private readonly Stack<GameObject> _freeParticles = new Stack<GameObject>();
    private readonly List<Flight> _flights = new List<Flight>();
    private float _scale = 1f;

    private class Flight
    {
        public GameObject Particle;
        public Vector3 Target;
        public TaskType Type;
        public Action<TaskType> OnArrived;
    }

    // Prepares the particles; scale is the field camera's zoom, which the icons undo to keep their size.
    public void Init(int maxParticles, float scale)
    {
        _scale = scale;
        for (int i = 0; i < maxParticles; i++)
        {
            GameObject particle = Instantiate(ParticlePrefab);
            particle.transform.SetParent(transform, false);
            particle.SetActive(false);
            _freeParticles.Push(particle);
        }
    }

    public void EmmitParticle(ItemCoords coords, TaskType type, Vector3 target, Action<TaskType> onArrived)
    {
        if (_freeParticles.Count == 0)
        {
            onArrived(type);
            return;
        }

        GameObject particle = _freeParticles.Pop();
        particle.SetActive(true);
        // Cell (2,3) lands at (2*ITEM_STEP, -3*ITEM_STEP) in this controller's local space, rows
        // going downward.
        particle.transform.localPosition = new Vector3(coords.I * BaseItem.ITEM_STEP, -coords.J * BaseItem.ITEM_STEP, PARTICLE_DEPTH);
        // With a zoom scale of 2 the icon gets local scale 0.5, cancelling the zoom.
        particle.transform.localScale = Vector3.one / _scale;
        tk2dSprite icon = particle.GetComponentInChildren<tk2dSprite>();
        if (icon != null)
        {
            icon.SetSprite(SpriteHelper.GetTaskSpriteName(type, AppController.GetInstance().SpecialMode));
        }
        _flights.Add(new Flight { Particle = particle, Target = target, Type = type, OnArrived = onArrived });
    }

    private void Update()
    {
        // Iterates a copy because arrivals remove from the list and callbacks may emit new
        // flights.
        foreach (Flight flight in _flights.ToArray())
        {
            Transform particle = flight.Particle.transform;
            particle.position = Vector3.MoveTowards(particle.position, flight.Target, Time.deltaTime * SPEED);
            // MoveTowards lands exactly on the target once within one step, so the distance does
            // reach zero.
            if ((particle.position - flight.Target).magnitude <= 0f)
            {
                _flights.Remove(flight);
                flight.Particle.SetActive(false);
                // The particle is back in the pool before the callback, so a callback that emits
                // again can reuse it.
                _freeParticles.Push(flight.Particle);
                flight.OnArrived(flight.Type);
            }
        }
    }
}
