/*
 * Test hooks that complete a match-3 level with fixed arguments or spend a heart, then load scene
 * index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestMatch3Progres : MonoBehaviour {

	public void CompleteLevelMatch3()
    {
        GameController.Instance.CompleteMatch3Level(1, 50);
        SceneManager.LoadScene(1);
    }

    public void FailLevelMatch3()
    {
        GameController.Instance.TrySubstractHeart(string.Empty);
        SceneManager.LoadScene(1);       
    }
}
