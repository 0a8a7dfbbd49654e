/*
 * A field item that counts its hits during a move and afterwards sends star particles to random
 * fish. Each Damage or DamageAsNearItem call adds a hit and starts the hit animation if it is not
 * already playing. CreateStars turns the count into three or five chosen fish and plays the
 * hit-out clip; when that clip ends, one pooled particle flies to each fish. WaitParticles lets a
 * coroutine wait until every particle has landed.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable

public class Actinia : BaseItem
{
	public tk2dSpriteAnimator MainAnimator;
	private int _damageCounter;
	public GameObject StarParticlePrefab;
	private List<ActiniaParticle> _pool;

	private List<Fish> _toStars;
	private int _toStarsLength;

	private bool _isHitPlayed;

	protected override void Start()
	{
		base.Start();
		//Пул частиц
		_pool = new List<ActiniaParticle>();
		_toStars = new List<Fish>();
		// Five pooled particles match the largest star count, so each chosen fish gets its own
		// particle.
		for (var i = 0; i < 5; i++)
		{
			var particle = Instantiate(StarParticlePrefab);
			_pool.Add(particle.GetComponent<ActiniaParticle>());
			particle.SetActive(false);
			particle.transform.parent = this.transform;
		}
		MainAnimator.AnimationCompleted = OnAnimationCompleted;
	}

	public override void DamageAsNearItem(TilesDestroyer destroyer)
	{
		base.DamageAsNearItem(destroyer);
		_damageCounter++;
		PlayHitAnimation();
	}

	public void CreateStars(List<Fish> candidates)
	{
		_toStarsLength = 0;

		// One hit gives 3 stars and two or more give 5; the counter resets here for the next
		// round.
		if (_damageCounter > 0)
		{
			if (_damageCounter == 1)
			{
				_toStarsLength = 3;
			}
			else //> 1
			{
				_toStarsLength = 5;
			}
		}
		_damageCounter = 0;

		if (_toStarsLength > 0)
		{
			_toStars.Clear();
			for (var i = 0; i < _toStarsLength; i++)
			{
				// Fewer candidates than stars just gives fewer stars. Chosen fish are removed from
				// the caller's list, so none is picked twice.
				if (candidates.Count > 0)
				{
					var random = UnityEngine.Random.Range(0, candidates.Count);
					_toStars.Add(candidates[random]);
					candidates.Remove(candidates[random]);
				}
			}

			MainAnimator.Play("ActiniaHitOut");
			MyFieldController.ParticlesController.EmitBubbles(Coords);
		}
	}

	private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "ActiniaHitOut")
		{
			for (var i = 0; i < _toStars.Count; i++)
			{
				// Particles launch only after the hit-out clip ends; each landing removes its fish
				// from _toStars, which WaitParticles polls.
				_pool[i].StartMove(_toStars[i], OnParticleMoveEnds);
			}
			MainAnimator.Play("ActiniaStand");
			// Clearing the flag lets the next hit animation play.
			_isHitPlayed = false;
		}
	}

	private void OnMouseDown()
	{
		if (MyFieldController.GetSelectionModeState() && IsCanSelectByBonus())
		{
			MyFieldController.OnAnotherItemSelect(this);
		}
	}

	protected bool IsCanSelectByBonus()
	{
		return true;
	}

	private void OnParticleMoveEnds(Fish fish)
	{
		fish.SetStarState(true);

		_toStars.Remove(fish);
	}

	public System.Collections.IEnumerator WaitParticles()
	{
		while(_toStars.Count > 0)
		{
			yield return null;
		}
	}

	public override void Damage(TilesDestroyer destroyer)
	{
		base.Damage(destroyer);
		_damageCounter++;
		PlayHitAnimation();
	}

	private void PlayHitAnimation()
	{
		if (!_isHitPlayed)
		{
			MainAnimator.Play("ActiniaHit");
			_isHitPlayed = true;
		}
	}
}
