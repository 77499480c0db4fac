/*
 * Tints every listed sprite renderer and particle system with the palette color at colorId,
 * ignoring ids past the end of colors.
 */
using UnityEngine;
using Match3Engine;

public class EffectPainter : MonoBehaviour, IPainter
{
	public Color[] colors;
	public SpriteRenderer[] renderers;
	public ParticleSystem[] particles;
	
	public void SetColor (int colorId)
	{
		if (colorId < colors.Length)
		{
			foreach (var r in renderers)
			{
				r.color = colors[colorId];
			}
			foreach (var ps in particles)
			{
				ps.startColor = colors[colorId];
			}
		}
	}
}
