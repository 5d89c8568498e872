using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts a list of particle systems, optionally rendering them through a camera into a UI image.
/// </summary>
public class games_particleSequencer : MonoBehaviour
{
	public Camera renderCamera;

	public RawImage renderImage;

	public List<ParticleSystem> ParticlesToPlay;

	public void PlayParticles()
	{
		if (renderCamera != null && renderImage != null)
		{
			// A new screen-sized texture with a 16-bit depth buffer is created on every call; the
			// previous one is released.
			if (renderCamera.targetTexture != null) renderCamera.targetTexture.Release();
			renderImage.texture = (renderCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32));
			renderImage.enabled = true;
			renderCamera.enabled = true;
		}
		foreach (ParticleSystem particles in ParticlesToPlay)
		{
			particles.Play();
		}
	}
}
