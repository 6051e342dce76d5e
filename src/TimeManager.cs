/*
 * Tracks time away and daily play. Pausing or quitting stores the current UnbiasedTime as a binary
 * DateTime string, and GetOfflineSeconds measures from it. Awake starts two coroutines. One
 * fetches a timestamp from a web service and resets the daily counters when the day of year
 * differs from the saved one. The other adds one second of play time every second and calls
 * TTADManager.OnlineTime each full minute.
 */
using System.Collections;
using Lean.Common;
using UnityEngine;
/// <summary>
/// 时间管理器
/// </summary>
public class TimeManager : MonoBehaviour {
    private static TimeManager instance;
    public static TimeManager Instance {
        get {
            return instance;
        }
    }
    private void Awake () {
        instance = this;
        StartCoroutine (CheckNewDay ());
        StartCoroutine (UpdatePlayTime ());
    }

    private void OnApplicationQuit () {
        PlayerPrefs.SetString ("offlineTime", UnbiasedTime.Instance.Now ().ToBinary () + "");
    }

    private void OnApplicationPause (bool isPause) {
        if (isPause) {
            PlayerPrefs.SetString ("offlineTime", UnbiasedTime.Instance.Now ().ToBinary () + "");
        }
    }

    public int GetOfflineSeconds () {
        System.DateTime now = UnbiasedTime.Instance.Now ();
        // With no saved time, the default is now itself, so a first run reports 0 seconds.
        System.DateTime offlinetime = System.DateTime.FromBinary (System.Convert.ToInt64 (PlayerPrefs.GetString ("offlineTime", now.ToBinary () + "")));
        System.TimeSpan ts = now.Subtract (offlinetime);
        return (int) ts.TotalSeconds;
    }
    public string FormatTime (int totalSeconds, int type) {
        // Splits the seconds into zero-padded hours, minutes and seconds. Type 1 gives seconds
        // only, type 2 gives mm:ss and any other type gives hh:mm:ss. For example, 3725 gives 1, 2
        // and 5, so "01:02:05"; with type 2 it gives "02:05", because the hour is dropped rather
        // than folded into the minutes.
        int hour = totalSeconds / 3600;
        string hourstr = hour < 10 ? "0" + hour : hour + "";
        int minute = ((totalSeconds - hour * 3600) / 60);
        string minutestr = minute < 10 ? "0" + minute : minute + "";
        int second = totalSeconds - hour * 3600 - minute * 60;
        string secondstr = second < 10 ? "0" + second : second + "";
        if (type == 1) {
            return string.Format ("{0}", secondstr);
        }
        if (type == 2) {
            return string.Format ("{0}:{1}", minutestr, secondstr);
        }
        return string.Format ("{0}:{1}:{2}", hourstr, minutestr, secondstr);
    }
    IEnumerator CheckNewDay () {
        string User_Agent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/55.0.2883.87 Safari/537.36";
        System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string> ();
        headers["User-Agent"] = User_Agent;
        WWW req = new WWW ("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=2", null, headers);
        yield return req;
        if (req.error == null) {
            int daynow = PlayerPrefs.GetInt ("DayOfYear", 0);
            // The text after the first '=' must start with a ten-digit count of seconds. Adding
            // seven zeros turns it into 100-nanosecond ticks, so "1000000000" becomes 10^16 ticks,
            // or 10^9 seconds after the epoch, which was converted to local time.
            string s = req.text.Split (new char[] { '=' }) [1].Substring (0, 10);
            System.DateTime unixTimeStampStartDate = System.TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime (1970, 1, 1)); //开始日期
            long w = long.Parse (s + "0000000");
            System.TimeSpan toNow = new System.TimeSpan (w);
            System.DateTime dateNow = unixTimeStampStartDate.Add (toNow); //日期
            // Any change of day of year, forward or back, starts a new day: NewDay is set,
            // CurPlayDay goes up by one, and the play time and pass count are zeroed.
            if (dateNow.DayOfYear - daynow > 0 || (dateNow.DayOfYear - daynow) < 0) { //今天不是真正现在的日期
                PlayerPrefs.SetInt ("DayOfYear", dateNow.DayOfYear);
                PlayerPrefs.SetInt ("NewDay", 1);
                PlayerPrefs.SetInt ("CurPlayDay", PlayerPrefs.GetInt ("CurPlayDay", 0) + 1);
                PlayerPrefs.SetInt ("CurPlayTime", 0);
                PlayerPrefs.SetInt ("curPassCount", 0);
            }
        } else {
            // After a failed request it waits five real-time seconds and starts a fresh attempt,
            // repeating until one succeeds.
            yield return new WaitForSecondsRealtime (5);
            StartCoroutine (CheckNewDay ());
        }
    }

    IEnumerator UpdatePlayTime () {
        yield return null;
        float time = PlayerPrefs.GetFloat ("CurPlayTime", 0);
        while (true) {
            yield return new WaitForSeconds (1);
            // Read again each second, so a reset by CheckNewDay is kept.
            time = PlayerPrefs.GetFloat ("CurPlayTime", 0) + 1;
            PlayerPrefs.SetFloat ("CurPlayTime", time);
            // Every 60 counted seconds it prints the minute count and calls
            // TTADManager.OnlineTime.
            if (time % 60 == 0) {
                print (time / 60);
                TTADManager.Instance.OnlineTime ();
            }
        }
    }
}
