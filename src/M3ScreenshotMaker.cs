/*
 * Steps through a range of level indices: each pass loads a level, waits the set delay, saves a
 * screenshot, waits for the end of the frame, then moves on. Run seeds the shared index state, and
 * each LoadLevel coroutine starts the next one through LoadNext.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Match3Engine;

public class M3ScreenshotMaker : MonoSingleton<M3ScreenshotMaker>
{
    private int _startIndex;
    private int _endIndex;
    private float _waitTime;

    private int _currentIndex;
    
    public void Run(int startIndex, int endIndex, float waitTime)
    {
        _startIndex = startIndex;
        _endIndex = endIndex;
        _waitTime = waitTime;

        _currentIndex = _startIndex;
        StartCoroutine(LoadLevel(_currentIndex));
    }

    void LoadNext()
    {
        _currentIndex++;
        
        // The end index is inclusive, so Run(3, 5, t) captures 3, 4 and 5 and stops when the index
        // reaches 6.
        if (_currentIndex > _endIndex)
        {
            return;
        }

        StartCoroutine(LoadLevel(_currentIndex));
    }

    IEnumerator LoadLevel(int index)
    {
        LevelLoadController.LoadLevel(index);

        yield return new WaitForSeconds(_waitTime);

        Capture(index);

        yield return new WaitForEndOfFrame();

        LoadNext();
    }

    void Capture(int index)
    {
        Debug.Log("CAPTURE " + index);
        // The index is zero-padded to four digits, so 7 gives m3_screenshot_0007.png.
        Application.CaptureScreenshot(string.Format("m3/m3_screenshot_{0:0000}.png", index), 1);
    }
}
