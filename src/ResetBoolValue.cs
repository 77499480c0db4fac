/*
 * Sets the named Animator bool parameter back to false each time the attached state is exited.
 */
using UnityEngine;

public class ResetBoolValue : StateMachineBehaviour
{
	public string boolParameterName;

	public ResetBoolValue()
	{
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool(this.boolParameterName, false);
	}
}
