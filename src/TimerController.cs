using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using System;
public class TimerController : MonoBehaviour {
    private TimeSpan curentvalue;
    private TimeSpan lastvalue;
    private TimeSpan finalvalue;
	// Use this for initialization
	void Start () {
        DontDestroyOnLoad(gameObject);
	}

    public void test()
    {
        UpdateTimer();
        print(GetTimerValue());
    }
    public TimeSpan GetTimerValue()
    {
        return finalvalue;
    }
   /// <summary>
   /// Returns false when no time was saved, leaving the last result unchanged.
   /// </summary>
   public bool UpdateTimer()
    {
        bool exist = true;
        curentvalue = TimeSpan.FromMilliseconds((uint)Environment.TickCount);
        if (PlayerPrefs.HasKey("LastSTime"))
        {
            lastvalue = TimeSpan.FromMilliseconds((uint)PlayerPrefs.GetInt("LastSTime"));
            TimeSpan sincesave = DateTime.UtcNow - new DateTime(Convert.ToInt64(PlayerPrefs.GetString("LastSDate", DateTime.UtcNow.Ticks.ToString())));
            print(lastvalue + "  :  " + curentvalue + "  :  " + Environment.TickCount);

            // TickCount restarts at boot, so a larger saved value, or more time on the clock since
            // the save than since boot, means a reboot. Then only uptime counts: saved 5,000,000 ms
            // and now 120,000 ms give 2 minutes.
            if (lastvalue > curentvalue || sincesave > curentvalue)
            {
                finalvalue = curentvalue;
            }
            else
            {
                finalvalue = curentvalue - lastvalue;
            }
        }
        else exist = false;
        return exist;
    }
    public void SetLastTime()
    {
        PlayerPrefs.SetInt("LastSTime", Environment.TickCount);
        PlayerPrefs.SetString("LastSDate", DateTime.UtcNow.Ticks.ToString());
        PlayerPrefs.Save();
    }
    public void DeleteLastTime()
    {
        PlayerPrefs.DeleteKey("LastSTime");
        PlayerPrefs.DeleteKey("LastSDate");
        PlayerPrefs.Save();
    }
}
