// Stand-in for Google Analytics Plugin for Unity (GoogleAnalyticsV4): records the session and events, sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    private bool _sessionStarted;
    private List<string> _loggedEvents = new List<string>();

    public bool sessionStarted
    {
        get { return _sessionStarted; }
    }

    public List<string> loggedEvents
    {
        get { return _loggedEvents; }
    }

    public void StartSession()
    {
        _sessionStarted = true;
        Debug.Log("GoogleAnalyticsV4: StartSession");
    }

    /// <summary>
    /// Unlike the plugin, which sends an event hit, this stub only keeps the joined text in
    /// loggedEvents.
    /// </summary>
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        string logged = eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value;
        _loggedEvents.Add(logged);
        Debug.Log("GoogleAnalyticsV4: LogEvent " + logged);
    }
}
