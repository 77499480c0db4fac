/*
 * Caches its animation and movement controllers in Awake, then registers with the GameController
 * in Start if one exists. Awake runs first, so both controllers are set before registration.
 * MovementController may be null when absent.
 */
using UnityEngine;
using CharacterSystem;

[RequireComponent(typeof(CharacterAnimatorController))]
public class AnimationObject : MonoBehaviour
{
    public string ObjectName;
    //контроллер анимаций объекта
    public CharacterAnimatorController AnimController;
    //контроллер передвижения объекта
    public MovementController MovementController;

    protected virtual void Awake()
    {
        AnimController = GetComponent<CharacterAnimatorController>();
        MovementController = GetComponent<MovementController>();
    }

    private void Start()
    {
        if (MonoSingleton<GameController>.Instance != null)
        {
            MonoSingleton<GameController>.Instance.AddAnimationObject(this);
        }
    }
}
