using UnityEngine;
using TMPro;

public class FpsCounterC : MonoBehaviour
{
    public float updateInterval = 0.5F;

    private float accum = 0;    // FPS accumulated over the interval
    private float frames = 0;   // Frames drawn over the interval
    private float timeleft;     // Left time for current interval

    public TMP_Text Text;
    
    private bool isEnable;

    void Start()
    {
        timeleft = updateInterval;
        // DebugMode is read once. Changing it later has no effect on this counter.
        isEnable = ResourceManager.GetGeneralSettings().DebugMode;
    }

    void Update()
    {
        if (isEnable)
        {
            timeleft -= Time.deltaTime;
            // Each frame adds its instant FPS scaled by timeScale. For example, 30 frames of 1/60
            // s at timeScale 1 give 1800 / 30 = 60.00. At timeScale 0 the counter reads 0.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            // Interval ended - update GUI text and start new interval
            if (timeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                Text.text = "FPS - " + (accum / frames).ToString("f2");
                timeleft = updateInterval;
                accum = 0.0F;
                frames = 0;
            }
        }
        else
        {
            // With debug mode off, the text is hidden every frame and nothing is counted.
            Text.enabled = false;
        }
    }
}
