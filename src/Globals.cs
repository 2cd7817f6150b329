/*
 * Keeps game-wide state in static fields that any script reads and writes without an instance, and
 * mirrors the point balance and four case counts into PlayerPrefs. Start fills in any missing
 * prefs keys with defaults and then loads the stored values into the static counters. After that,
 * each receive or spend method changes one counter in memory and writes it straight back with an
 * immediate Save. Start must run before any of those methods, or the first write would replace the
 * stored value with one built from the field's starting value.
 */
using UnityEngine;

public class Globals : MonoBehaviour
{
	public static bool noAds = false;
	public static bool loggedIn = false;
	public static bool isSynced = false;
	public static bool haveInternet = true;
    public static int adCount = 0;
	public static string nickname = "playa";
	public static int BS = 0;
    public static string LastLevel;
	public static bool ShowKnife = false;
	public static float Time = 0f;
	public static float raceresettime = 0f;
	public static bool Dead = false;
	public static bool Finish = false;
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt points;
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CasesI_count;
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CasesII_count;
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CasesIII_count;
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CasesIV_count;

	public static bool isOffline = false;
	public static bool isRace = false;
	public static bool isSurfMode = false;
	public static bool isSpeedrun = false;
	public static bool isMP_Shadows = false;
	public static bool isMP_SpectatorHost = false;
	public static bool isMP_SpectatorView = false;
	public static string MP_SpectatorViewRoom = string.Empty; 
	public static string MP_SpectatorViewMap = string.Empty; 
	public static string raceRoomName;
	public static string raceMap;
	public static string racePass;
	public static string raceWName;
	public static string raceWTime;
	public static int status_last = 0;
	public static int difficulty = 0;
	public static bool inGame = false;
	public static int lastRespawn = 0;
	public static float lastTime; 
	public static bool AutoR;

	/// <summary>
	/// A missing key gets its default before anything is read: nickname "player", points 0 and each
	/// case count 1, so a first run starts with one case of each kind. The nickname is only written
	/// to prefs; it is not copied into the nickname field.
	/// </summary>
	public static void Start(){
		if (!PlayerPrefs.HasKey ("nickname")) {
			PlayerPrefs.SetString ("nickname", "player");
		}
		if (!PlayerPrefs.HasKey ("bpoints")) {
			PlayerPrefs.SetInt("bpoints", 0);
		}
		if (!PlayerPrefs.HasKey ("CasesI_count")) {
			PlayerPrefs.SetInt("CasesI_count", 1);
		}
		if (!PlayerPrefs.HasKey ("CasesII_count")) {
			PlayerPrefs.SetInt("CasesII_count", 1);
		}
		if (!PlayerPrefs.HasKey ("CasesIII_count")) {
			PlayerPrefs.SetInt("CasesIII_count", 1);
		}
		if (!PlayerPrefs.HasKey ("CasesIV_count")) {
			PlayerPrefs.SetInt("CasesIV_count", 1);
		}
		// GetInt returns 0 for an absent key, so AutoR stays false until enableAutoR has been
		// stored as 1.
		if (PlayerPrefs.GetInt ("enableAutoR") == 1) {
			AutoR = true;
		} else {
			AutoR = false;
		}
		points = PlayerPrefs.GetInt ("bpoints");
		CasesI_count = PlayerPrefs.GetInt ("CasesI_count");
		CasesII_count = PlayerPrefs.GetInt ("CasesII_count");
		CasesIII_count = PlayerPrefs.GetInt ("CasesIII_count");
		CasesIV_count = PlayerPrefs.GetInt ("CasesIV_count");
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Adds summ to the balance and saves it, e.g. 50 points plus 20 stores 70 under bpoints; a
	/// negative summ lowers the balance.
	/// </summary>
	public static void receivePoints(int summ){
		print ("BP: " + summ);
		points += summ;
		PlayerPrefs.SetInt ("bpoints", points);
		PlayerPrefs.Save ();
	}
    /// <summary>
    /// Subtracts summ as given and stores the result, so spending 30 from 20 stores -10.
    /// </summary>
    public static void spendPoints(int summ)
    {
        points -= summ;
		PlayerPrefs.SetInt ("bpoints", points);
		PlayerPrefs.Save ();
    }

	/// <summary>
	/// Each case tier follows this same add or subtract and save pattern, bound to the prefs key
	/// that matches its field name.
	/// </summary>
	public static void receiveCasesI(int quant){
		CasesI_count += quant;
		PlayerPrefs.SetInt ("CasesI_count", CasesI_count);
		PlayerPrefs.Save ();
	}
	public static void spendCasesI(int quant){
		CasesI_count -= quant;
		PlayerPrefs.SetInt ("CasesI_count", CasesI_count);
		PlayerPrefs.Save ();
	}

	public static void receiveCasesII(int quant){
		CasesII_count += quant;
		PlayerPrefs.SetInt ("CasesII_count", CasesII_count);
		PlayerPrefs.Save ();
	}
	public static void spendCasesII(int quant){
		CasesII_count -= quant;
		PlayerPrefs.SetInt ("CasesII_count", CasesII_count);
		PlayerPrefs.Save ();
	}

	public static void receiveCasesIII(int quant){
		CasesIII_count += quant;
		PlayerPrefs.SetInt ("CasesIII_count", CasesIII_count);
		PlayerPrefs.Save ();
	}
	public static void spendCasesIII(int quant){
		CasesIII_count -= quant;
		PlayerPrefs.SetInt ("CasesIII_count", CasesIII_count);
		PlayerPrefs.Save ();
	}

	public static void receiveCasesIV(int quant){
		CasesIV_count += quant;
		PlayerPrefs.SetInt ("CasesIV_count", CasesIV_count);
		PlayerPrefs.Save ();
	}
	public static void spendCasesIV(int quant){
		CasesIV_count -= quant;
		PlayerPrefs.SetInt ("CasesIV_count", CasesIV_count);
		PlayerPrefs.Save ();
	}



}
