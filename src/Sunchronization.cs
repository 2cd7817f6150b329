/*
 * Copies the player's best scores from 100 Google Play leaderboards into PlayerPrefs, one
 * leaderboard at a time. Sync resumes the chain at lastchanged, and each load callback stores a
 * score, advances the index and calls Synhronizate again, so requests never overlap. The progress
 * text doubles as the step counter.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
public class Sunchronization : MonoBehaviour
{
    public Text SyncValueText;

    public GameObject[] ErrorObj;
    public string[] mapids;
    public string[] iosmapids;
    public string[] mapnames;
    private bool stop;
    /// <summary>
    /// Index of the next leaderboard to load, kept so that Sync resumes where an interrupted run
    /// stopped.
    /// </summary>
    private int lastchanged;

    UnityEngine.SocialPlatforms.ILeaderboard highScoresBoard;
    /// <summary>
    /// Takes effect at the next step: a pending load still finishes, and then Synhronizate hides
    /// the object instead of continuing.
    /// </summary>
    public void AutoDistruct()
    {
        stop = true;
    }
    public void Sync()
    {
        stop = false;
        Synhronizate(lastchanged);
    }
   
    void Synhronizate(int lastnum)
    {
        if(!stop)
        {
            if (Social.localUser.authenticated && Globals.haveInternet)
            {
                int doneval = lastnum;
                // Indices run from 0 to 99, so mapids and mapnames need at least 100 entries.
                if (doneval < 100)
                {
                    PlayGamesPlatform.Instance.LoadScores(
    mapids[doneval],
    GooglePlayGames.BasicApi.LeaderboardStart.TopScores,
    1,
    GooglePlayGames.BasicApi.LeaderboardCollection.Public,
    GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime,
    (data) =>
    {
        if (data.Valid)
        {
            // Raw scores are stored divided by 1000, so 12345 becomes 12.345.
            PlayerPrefs.SetFloat(mapnames[doneval], data.PlayerScore.value / 1000.0f);
        }
        doneval++;
        lastchanged = doneval;
        // Each step is one percent: with the text at "7%", step 8 passes, shows "8%" and recurses.
        if (doneval >= int.Parse(SyncValueText.text.Replace("%", string.Empty)) )
        {
            SyncValueText.text = doneval + "%";
            Synhronizate(doneval);
        }
    }
);
                }
                else
                {
                    lastchanged = 0;
                    SyncValueText.text = "0%";
                    gameObject.SetActive(false);
                    FindObjectOfType<menuManager>().UpdateStatRecords();
                }
            }
            else
            {
                ErrorObj[0].SetActive(true);
                ErrorObj[1].SetActive(false);
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    void onLeaderboardLoadComplete(bool success)
    {
        Debug.Log("onLeaderboardLoadComplete: " + success);
        if (success)
        {
            long lLongScore = highScoresBoard.localUserScore.value;
            PlayerPrefs.SetFloat(mapnames[lastchanged-1], lLongScore / 100f);
            print("Score: " + lLongScore);
        }
        else
        {
            print("Error with: "+ mapnames[lastchanged - 1]);
        }
        SyncValueText.text = lastchanged + "%";
        Synhronizate(lastchanged);
    }
}
