using UnityEngine;

/// <summary>
/// Component with empty lifecycle methods.
/// </summary>
public class UIChallengeController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
