/*
 * Scales a tower's flame particles with its level. Awake records each particle system's starting
 * lifetime, and SetLevel later derives the lifetime and size from the tower level.
 */
using UnityEngine;

public class FireHouseCustomizeComponent : TowerCustomizeComponent
{
	[SerializeField]
	protected ParticleSystem[] _particles;

	private float[] _startParticlesLifetime;

	public override void SetLevel(int level)
	{
		base.SetLevel(level);
		// If SetLevel runs before Awake has stored the base lifetimes, the particles are left
		// unchanged.
		if (_particles != null && _particles.Length > 0 && _startParticlesLifetime != null)
		{
			for (int i = 0; i < _particles.Length; i++)
			{
				if (_particles[i] != null)
				{
					// Lifetime grows 5% per level over the recorded base, while size is absolute:
					// at level 2 a base lifetime of 1.0 becomes 1.1 and the size becomes 0.027.
					_particles[i].startLifetime = _startParticlesLifetime[i] * (1f + 0.05f * level);
					_particles[i].startSize = 0.02f + 0.0035f * level;
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (_particles != null)
		{
			_startParticlesLifetime = new float[_particles.Length];
			for (int i = 0; i < _particles.Length; i++)
			{
				_startParticlesLifetime[i] = _particles[i].startLifetime;
			}
		}
	}
}
