/*
 * Transition that activates its object and plays the assigned particle system.
 */
using UnityEngine;

public class BuildingParticlesTransition : BuildingTransitionAnimation
{
    public ParticleSystem targetParticleSystem;

    public override void PlayAnimation()
    {
        gameObject.SetActive(true);
        targetParticleSystem.Play();
    }
}
