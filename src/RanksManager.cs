using UnityEngine;
using UnityEngine.UI;

public class RanksManager : MonoBehaviour
{
    public Image _rankUI;
    public Sprite[] ranks_img;

    public void Start()
    {
        // The stored rank defaults to 0, which gives the first badge.
        if (!PlayerPrefs.HasKey("rank")) 
            PlayerPrefs.SetInt("rank", 0);

        _rankUI.sprite = rank_img(PlayerPrefs.GetInt("rank"));
    }

    /// <summary>
    /// Maps a rank value onto badge index 0..23 with upper bounds inclusive, e.g. 26 gives 2 and
    /// 2026 gives 23. Values of 10 or less, negatives included, give 0. ranks_img needs at least 24
    /// sprites.
    /// </summary>
    public Sprite rank_img(int rank)
    {
        int num1 = 0;

        if (rank <= 10)
            num1 = 0;
        else if (rank > 10 && rank <= 25)
            num1 = 1;
        else if (rank > 25 && rank <= 50)
            num1 = 2;
        else if (rank > 50 && rank <= 75)
            num1 = 3;
        else if (rank > 75 && rank <= 100)
            num1 = 4;
        else if (rank > 100 && rank <= 125)
            num1 = 5;
        else if (rank > 125 && rank <= 175)
            num1 = 6;
        else if (rank > 175 && rank <= 225)
            num1 = 7;
        else if (rank > 225 && rank <= 275)
            num1 = 8;
        else if (rank > 275 && rank <= 325)
            num1 = 9;
        else if (rank > 325 && rank <= 375)
            num1 = 10;
        else if (rank > 375 && rank <= 425)
            num1 = 11;
        else if (rank > 425 && rank <= 525)
            num1 = 12;
        else if (rank > 525 && rank <= 625)
            num1 = 13;
        else if (rank > 625 && rank <= 725)
            num1 = 14;
        else if (rank > 725 && rank <= 825)
            num1 = 15;
        else if (rank > 825 && rank <= 925)
            num1 = 16;
        else if (rank > 925 && rank <= 1025)
            num1 = 17;
        else if (rank > 1025 && rank <= 1225)
            num1 = 18;
        else if (rank > 1225 && rank <= 1425)
            num1 = 19;
        else if (rank > 1425 && rank <= 1625)
            num1 = 20;
        else if (rank > 1625 && rank <= 1825)
            num1 = 21;
        else if (rank > 1825 && rank <= 2025)
            num1 = 22;
        else if (rank > 2025)
            num1 = 23;

        return ranks_img[num1];
    }
}
