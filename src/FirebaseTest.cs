using UnityEngine;

/// <summary>
/// This class is purely for testing purposes.
/// It has no meaningful function
/// </summary>
public class FirebaseTest : MonoBehaviour
{
}
