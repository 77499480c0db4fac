/*
 * Drives a character's Animator. Each frame it feeds the movement speed into the "forward" float
 * and can pull the camera toward the character. PlayAnimation starts a named bool or trigger and
 * tracks completion through isSetAnimationEnd. If no parameter has that name, the animation counts
 * as finished at once. Otherwise a wait is armed, and AnimationEnd, called on state exit or by
 * AnimatorActivate, turns it into finished.
 */
using System.Linq;
using UnityEngine;

namespace CharacterSystem
{
    public class CharacterAnimatorController : MonoBehaviour
    {
		public bool moveCamera;

		private Animator _animator;
		private MovementController _movementAgent;			
		public Vector3 moveVector;
	    public float magnitude;
	    public float horizontalAngle;
	    public float cameraLerpValue = 3;
	    public Vector2 directAgent;
		public bool isSetAnimationEnd = false;
		private bool isWaitEndAnimation = false;
		private string currentAnimation;

		/// <summary>
		/// Looks on this object first, then anywhere under the root, and caches the result once
		/// found.
		/// </summary>
		public Animator Animator
		{
			get
            {
                if (!_animator){
					_animator = GetComponent<Animator>();
                    if (!_animator) _animator = transform.root.GetComponentInChildren<Animator>();
               }

              return _animator;
            }
        }

        public MovementController MovementAgent
        {
            get {
                if (!_movementAgent){
                    _movementAgent = GetComponent<MovementController>();
                }
                return _movementAgent;
            }
        }

		public void Update ()
		{
            if (MovementAgent != null) {
                Animator.SetFloat ("forward", MovementAgent.GetCurrentSpeed ());
            }

            if (moveCamera)
            {
				// Searches for the camera controller every frame while moveCamera is set.
				CameraController cameraController = FindObjectOfType<CameraController>();
                cameraController.MoveCameraByTargetPosition(transform.position , cameraLerpValue, CameraController.CommandPriority.Default);
			}
		}

	    public void PlayBoolAnimation(string animName, bool isPlay)
	    {
		    var animIsFound = Animator.parameters.Any(param => param.name == animName);
		    if (animIsFound)
		    {
				Animator.SetBool(animName, isPlay);
		    }
	    }

		public void PlayAnimation (string animName , float animTime , int playCount = 0 , bool reverse = false )
	    {
		    var animIsFound = Animator.parameters.Any(param => param.name == animName);
		    if (animIsFound) {
			    isWaitEndAnimation = true;
			    isSetAnimationEnd = false;
			    // With playCount 0, every bool parameter is cleared first so that only animName
			    // stays true, and SetBoolFalse resets it after animTime seconds. Any other count
			    // fires animName as a trigger.
			    if (playCount == 0) {
				    foreach (var par in Animator.parameters) {
					    if (par.type == AnimatorControllerParameterType.Bool) {
						    Animator.SetBool (par.name , false);
					    }
				    }
				    Animator.SetBool (animName , true);
				    currentAnimation = animName;
				    Invoke ("SetBoolFalse" , animTime);
			    } else {
				    Animator.SetTrigger (animName);
			    }
		    } else {
			    isSetAnimationEnd = true;
		    }
	    }

	    void SetBoolFalse ()
	    {
		    Animator.SetBool (currentAnimation , false);
	    }

		public void AnimationEnd(string animName) {
			if (isWaitEndAnimation) {
				isWaitEndAnimation = false;
				isSetAnimationEnd = true;
			}
		}

		public void AnimatorActivate(bool enable) {
			if (Animator == null) {return;}
			Animator.enabled = enable;
			AnimationEnd (currentAnimation);
		}
    }
}
