/*
 * Shows the badge sprite for the player's saved rank in an Image when the object starts. Start
 * creates the "rank" PlayerPrefs entry with 0 if it is missing, reads it, and passes it to
 * rank_img, which turns the number into an index into ranks_img.
 */
using UnityEngine;
using UnityEngine.UI;

public class RanksManager : MonoBehaviour
{
    public Image _rankUI;
    public Sprite[] ranks_img;

    public void Start()
    {
        if (!PlayerPrefs.HasKey("rank")) 
            PlayerPrefs.SetInt("rank", 0);

        _rankUI.sprite = rank_img(PlayerPrefs.GetInt("rank"));
    }

    /// <summary>
    /// Walks ascending brackets, each including its upper bound, whose widths grow from 10 to 200,
    /// and returns index 0 to 23, so ranks_img needs at least 24 sprites. For example, 30 lies in
    /// 26 to 50 and gives 2, 1000 gives 17, anything over 2025 gives 23, and zero or negative ranks
    /// give 0.
    /// </summary>
    public Sprite rank_img(int rank)
    {
        int badge = 0;

        if (rank <= 10)
            badge = 0;
        else if (rank > 10 && rank <= 25)
            badge = 1;
        else if (rank > 25 && rank <= 50)
            badge = 2;
        else if (rank > 50 && rank <= 75)
            badge = 3;
        else if (rank > 75 && rank <= 100)
            badge = 4;
        else if (rank > 100 && rank <= 125)
            badge = 5;
        else if (rank > 125 && rank <= 175)
            badge = 6;
        else if (rank > 175 && rank <= 225)
            badge = 7;
        else if (rank > 225 && rank <= 275)
            badge = 8;
        else if (rank > 275 && rank <= 325)
            badge = 9;
        else if (rank > 325 && rank <= 375)
            badge = 10;
        else if (rank > 375 && rank <= 425)
            badge = 11;
        else if (rank > 425 && rank <= 525)
            badge = 12;
        else if (rank > 525 && rank <= 625)
            badge = 13;
        else if (rank > 625 && rank <= 725)
            badge = 14;
        else if (rank > 725 && rank <= 825)
            badge = 15;
        else if (rank > 825 && rank <= 925)
            badge = 16;
        else if (rank > 925 && rank <= 1025)
            badge = 17;
        else if (rank > 1025 && rank <= 1225)
            badge = 18;
        else if (rank > 1225 && rank <= 1425)
            badge = 19;
        else if (rank > 1425 && rank <= 1625)
            badge = 20;
        else if (rank > 1625 && rank <= 1825)
            badge = 21;
        else if (rank > 1825 && rank <= 2025)
            badge = 22;
        else if (rank > 2025)
            badge = 23;

        return ranks_img[badge];
    }
}
