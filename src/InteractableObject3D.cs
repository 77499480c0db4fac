/*
 * Makes an object interactable through its collider: Awake caches the collider and makes it a
 * trigger, and the enable/disable overrides toggle it, skipping if none was found.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class InteractableObject3D : BaseInteractableGameobject
{
    private Collider _cachedCollider;

    protected void Awake()
    {
        _cachedCollider = GetComponent<Collider>();
        _cachedCollider.isTrigger = true;
    }

    public override void EnableInteract()
    {
        if(_cachedCollider)
            _cachedCollider.enabled = true;
    }

    public override void DisableInteract()
    {
        if(_cachedCollider)
            _cachedCollider.enabled = false;
    }
}
