/*
 * Serializable tuning data read by OSParticleController; each Min/Max pair is the range for one
 * random roll per particle.
 */
using UnityEngine;

[System.Serializable]
public class OSParticleSettings
{
	public Vector3 localVelocity;
	public Vector3 rndVelocity;
	public float lifeMin = 2f;
	public float lifeMax = 2f;
	public float particleMinSize = 1f;
	public float particleMaxSize = 1f;
	public bool animateColor;
	public Color[] animationColor = new Color[5];
	public bool billboard = true;
	public float angularVelocity;
}
