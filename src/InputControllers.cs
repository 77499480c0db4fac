using UnityEngine;

public abstract class BaseInputController : MonoBehaviour
{
	public bool MovingUp;
	public bool MovingDown;
	public bool MovingRight;
	public bool MovingLeft;

	public bool ZoomIn;
	public bool ZoomOut;
}

public class KeyboardInputController : BaseInputController
{
	private void Update()
	{
		// Read every frame, as the camera uses them; the two zoom flags can't both be true.
		ZoomIn = Input.GetAxis("Mouse ScrollWheel") > 0;
		ZoomOut = Input.GetAxis("Mouse ScrollWheel") < 0;
	}
	/// <summary>
	/// Polled every physics step; each flag holds only while its key is down at that step.
	/// </summary>
	private void FixedUpdate()
	{
		MovingDown = Input.GetKey(KeyCode.DownArrow);
		MovingUp = Input.GetKey(KeyCode.UpArrow);
		MovingRight = Input.GetKey(KeyCode.RightArrow);
		MovingLeft = Input.GetKey(KeyCode.LeftArrow);
	}
}
