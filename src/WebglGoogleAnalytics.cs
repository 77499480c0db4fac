/*
 * Stores a string.Format template for a browser Google Analytics event call: doubled braces become
 * literal braces, and {0} and {1} take the category and action.
 */
using UnityEngine;

public class WebglGoogleAnalytics
{
    #region Fields

    private const string TRACK_EVENT_CALL = "if (typeof ga != 'undefined') {{ ga('send', 'event', '{0}', '{1}') }}";

    #endregion

    #region Public Methods

    public WebglGoogleAnalytics()
    {
    }

    public void TrackEvent(string eventCategory, string eventAction)
    {
    }

    #endregion
}
