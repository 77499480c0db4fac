/*
 * Estimates the server's current time in seconds by keeping the offset between the last server
 * timestamp and the local clock, and rates how far that estimate has drifted.
 */
using UnityEngine;

public class GameServerTimer
{
    private int _serverTS;
    private int _diff;

	public void UpdateServerTS(long ts)
    {
        // The server timestamp arrives in milliseconds, while the local clock is in seconds.
        this._serverTS = (int)(ts / 1000);
        this._diff = this._serverTS - DateTimeUtils.GetCurrentTime();
    }

    public GameServerTimerResult GetCurrentServerTS()
    {
        var tsr = new GameServerTimerResult();

        if (this._serverTS == 0)
        {
            tsr.status = GameServerTimerStatus.NotConnected;
            tsr.value = DateTimeUtils.GetCurrentTime();
            return tsr;
        }

        int currentTS = DateTimeUtils.GetCurrentTime() + this._diff;

        // Beyond 40 seconds from the last server stamp, the value is clamped and marked
        // NotReliable: a stamp of 1000 and an estimate of 1100 give 1040.
        if (Mathf.Abs(this._serverTS - currentTS) > 40)
        {
            tsr.status = GameServerTimerStatus.NotReliable;
            tsr.value = Mathf.Clamp(currentTS, this._serverTS - 40, this._serverTS + 40);
            return tsr;
        }

        tsr.status = GameServerTimerStatus.Reliable;
        tsr.value = currentTS;
        return tsr;
    }
}
