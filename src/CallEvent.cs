/*
 * Animator state behaviour that links state entry and exit to the character's components, which it
 * looks up on the animator's GameObject and caches. On enter it shows the objects registered under
 * AnimationName. On exit it reports the animation's end to CharacterAnimatorController and hides
 * those objects.
 */
using CharacterSystem;
using UnityEngine;

public class CallEvent : StateMachineBehaviour
{
    [Tooltip("если нужно только включить обьект. а при выходе не нужно выключать")]
    public bool OnlyActivate = false;
    public string AnimationName;

    CharacterAnimatorController animController;
    AnimationObjectsActivator animObjActivator;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animObjActivator == null)
        {
            animObjActivator = animator.gameObject.GetComponent<AnimationObjectsActivator>();
        }

        if (animObjActivator != null)
        {
            animObjActivator.SetActiveGameObject(AnimationName, true);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // With OnlyActivate set, exit does nothing, so the objects stay shown and AnimationEnd is
        // not called.
        if (OnlyActivate)
        {
            return;
        }

        if (animController == null)
        {
            animController = animator.gameObject.GetComponent<CharacterAnimatorController>();
        }

        // AnimationEnd only changes flags if PlayAnimation started a wait; the name argument is
        // not compared there.
        animController.AnimationEnd(AnimationName);

        if (animObjActivator == null)
        {
            animObjActivator = animator.gameObject.GetComponent<AnimationObjectsActivator>();
        }

        if (animObjActivator != null)
        {
            animObjActivator.SetActiveGameObject(AnimationName, false);
        }
    }
}
