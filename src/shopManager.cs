/*
 * Runs a shop screen where in-game points buy bundles of four kinds of cases, and it tracks
 * results of real-money store purchases. Each buy method logs an attempt through AppMetricaStratum
 * and checks Globals.points against a fixed price. On success it spends the points, grants the
 * cases and shows success_panel; otherwise it shows notenough_panel. Either way it calls Start to
 * redraw the balance label. A static registry maps store product ids to IAPButtonBhop buttons so
 * that results from Marketplace.Purchaser reach that button's onSuccess or onError. Results that
 * arrive before a usable button is registered wait in notCalledIDs until RegisterButton runs for
 * that id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class shopManager : MonoBehaviour
{
  /// <summary>
  /// Cached instance for the Instance property, filled on first read.
  /// </summary>
  private static shopManager _instance;
  public Text bpoints_text;
  public GameObject success_panel;
  public GameObject notenough_panel;

  /// <summary>
  /// Looks up the scene's shopManager only when the cache is null, so a later read after the object
  /// is gone searches again and can return null.
  /// </summary>
  private static shopManager Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType<shopManager>();
      }
      return _instance;
    }
  }

  /// <summary>
  /// The label is written in both Awake and Start, so bpoints_text must be assigned in the
  /// inspector before the object wakes, or this throws.
  /// </summary>
  void Awake()
  {
    bpoints_text.text = Globals.points.ToString() + " BP";
  }
  public void Start()
  {
    bpoints_text.text = Globals.points.ToString() + " BP";
  }
  /// <summary>
  /// Public refresh of the balance label with the same text as Start, plus a console print.
  /// </summary>
  public void syncMoneyCount()
  {
    print("obema");
    bpoints_text.text = Globals.points.ToString() + " BP";
  }
  // knife cases
  public void buyKnifeCases_1()
  {
    // Every bundle method follows the same order: log the try, check the balance, then log either
    // BuyCase or ErrorBuyCase so that each try produces exactly one outcome event.
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Knife:1");
    // The comparison is >=, so an exact balance is enough; with 100 points one knife case is
    // bought and the balance drops to 0.
    if (Globals.points >= 100)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Knife:1");
      Globals.spendPoints(100);
      Globals.receiveCasesI(1);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Knife:1");
      notenough_panel.SetActive(true);
    }
    // Start is called directly as a plain method to redraw the label in both branches, since
    // spendPoints may have changed the balance.
    Start();
  }
  public void buyKnifeCases_5()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Knife:5");
    // Bundles are priced below the single rate: 5 knife cases cost 450, which is 90 each against
    // 100 for one.
    if (Globals.points >= 450)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Knife:5");
      Globals.spendPoints(450);
      Globals.receiveCasesI(5);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Knife:5");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyKnifeCases_10()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Knife:10");
    if (Globals.points >= 850)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Knife:10");
      Globals.spendPoints(850);
      Globals.receiveCasesI(10);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Knife:10");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyKnifeCases_25()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Knife:25");
    // 25 knife cases cost 2000, which is 80 each, the lowest knife rate.
    if (Globals.points >= 2000)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Knife:25");
      Globals.spendPoints(2000);
      Globals.receiveCasesI(25);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Knife:25");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  // glove cases
  public void buyGloveCases_1()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Gloves:1");
    if (Globals.points >= 200)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Gloves:1");
      Globals.spendPoints(200);
      // Glove cases are granted through receiveCasesIII, not receiveCasesI as knife cases are.
      Globals.receiveCasesIII(1);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Gloves:1");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyGloveCases_5()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Gloves:5");
    if (Globals.points >= 900)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Gloves:5");
      Globals.spendPoints(900);
      Globals.receiveCasesIII(5);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Gloves:5");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyGloveCases_10()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Gloves:10");
    if (Globals.points >= 1700)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Gloves:10");
      Globals.spendPoints(1700);
      Globals.receiveCasesIII(10);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Gloves:10");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyGloveCases_25()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Gloves:25");
    // 25 glove cases cost 4000, which is 160 each against 200 for one.
    if (Globals.points >= 4000)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Gloves:25");
      Globals.spendPoints(4000);
      Globals.receiveCasesIII(25);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Gloves:25");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  // elite cases
  public void buyEliteCases_1()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Elite:1");
    if (Globals.points >= 300)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Elite:1");
      Globals.spendPoints(300);
      // Elite cases are granted through receiveCasesII.
      Globals.receiveCasesII(1);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Elite:1");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyEliteCases_5()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Elite:5");
    if (Globals.points >= 1350)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Elite:5");
      Globals.spendPoints(1350);
      Globals.receiveCasesII(5);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Elite:5");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyEliteCases_10()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Elite:10");
    if (Globals.points >= 2550)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Elite:10");
      Globals.spendPoints(2550);
      Globals.receiveCasesII(10);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Elite:10");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyEliteCases_25()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Elite:25");
    if (Globals.points >= 6000)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Elite:25");
      Globals.spendPoints(6000);
      Globals.receiveCasesII(25);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Elite:25");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  // firearms cases
  public void buyFirearmsCases_1()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Firearms:1");
    if (Globals.points >= 500)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Firearms:1");
      Globals.spendPoints(500);
      // Firearms cases are granted through receiveCasesIV.
      Globals.receiveCasesIV(1);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Firearms:1");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyFirearmsCases_5()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Firearms:5");
    if (Globals.points >= 2250)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Firearms:5");
      Globals.spendPoints(2250);
      Globals.receiveCasesIV(5);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Firearms:5");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyFirearmsCases_10()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Firearms:10");
    if (Globals.points >= 4250)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Firearms:10");
      Globals.spendPoints(4250);
      Globals.receiveCasesIV(10);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Firearms:10");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  public void buyFirearmsCases_25()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "TryBuyCase", "Firearms:25");
    // The largest points bundle costs 10000 for 25 firearms cases, which is 400 each against 500
    // for one.
    if (Globals.points >= 10000)
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "BuyCase", "Firearms:25");
      Globals.spendPoints(10000);
      Globals.receiveCasesIV(25);
      success_panel.SetActive(true);
    }
    else
    {
      AppMetricaStratum.am_Stratum.Event("Shop", "ErrorBuyCase", "Firearms:25");
      notenough_panel.SetActive(true);
    }
    Start();
  }
  // add cash
  public void addCash_1000()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "AddCash", "1000");
    // Credits points directly with no price check or store call in this method, then redraws the
    // label.
    Globals.receivePoints(1000);
    Start();
  }
  public void addCash_5000()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "AddCash", "5000");
    Globals.receivePoints(5000);
    Start();
  }
  public void addCash_10000()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "AddCash", "10000");
    Globals.receivePoints(10000);
    Start();
  }
  public void addCash_25000()
  {
    AppMetricaStratum.am_Stratum.Event("Shop", "AddCash", "25000");
    Globals.receivePoints(25000);
    Start();
  }
  /// <summary>
  /// Maps each product id to the button that should receive its result; an entry can hold null, and
  /// RegisterButton then replaces it.
  /// </summary>
  private static Dictionary<string, IAPButtonBhop> purchaseEventsBase = new Dictionary<string, IAPButtonBhop>();

  /// <summary>
  /// Holds one undelivered result per product id until a button for that id registers.
  /// </summary>
  private static Dictionary<string, Marketplace.PurchaseSuccessType> notCalledIDs = new Dictionary<string, Marketplace.PurchaseSuccessType>();

  public static void RegisterButton(IAPButtonBhop buttonInfo)
  {
    // The first registered button for an id stays in place; a later button with the same id
    // replaces it only when the stored entry is null.
    if (!purchaseEventsBase.ContainsKey(buttonInfo.id))
      purchaseEventsBase.Add(buttonInfo.id, buttonInfo);
    else if (purchaseEventsBase[buttonInfo.id] == null)
      purchaseEventsBase[buttonInfo.id] = buttonInfo;

    // Every registration rewrites the button's cost label with the store's localized price string
    // for its id.
    buttonInfo.cost.text = Marketplace.Purchaser.Instance.GetProductInfo(buttonInfo.id).metadata.localizedPriceString;

    // A pending result is delivered once to the newly registered button and then removed, so it
    // never fires twice.
    if (notCalledIDs.ContainsKey(buttonInfo.id))
    {
      if (notCalledIDs[buttonInfo.id] == Marketplace.PurchaseSuccessType.succeed)
        buttonInfo.onSuccess.Invoke();
      else
        buttonInfo.onError.Invoke();
      notCalledIDs.Remove(buttonInfo.id);
    }
  }

  /// <summary>
  /// Registering before BuyProductID ensures that a result arriving during or right after the buy
  /// call finds the button instead of being queued.
  /// </summary>
  public static void DoPurchase(IAPButtonBhop buttonInfo)
  {
    RegisterButton(buttonInfo);
    Marketplace.Purchaser.Instance.BuyProductID(buttonInfo.id);
  }

  /// <summary>
  /// Sends a store result to the registered button when one is present; otherwise the result is
  /// queued for later delivery.
  /// </summary>
  public static void PurchaseDone(Product product, Marketplace.PurchaseSuccessType successType)
  {
    if (purchaseEventsBase.ContainsKey(product.definition.id))
    {
      if (purchaseEventsBase[product.definition.id] != null)
      {
        if (successType == Marketplace.PurchaseSuccessType.succeed)
          purchaseEventsBase[product.definition.id].onSuccess.Invoke();
        else
          purchaseEventsBase[product.definition.id].onError.Invoke();
      }
      else
      {
        // Dictionary.Add throws ArgumentException if a result for the same id is already queued.
        notCalledIDs.Add(product.definition.id, successType);
      }
    }
    else
    {
      // Ids that were never registered are queued the same way as ids whose button entry is null.
      notCalledIDs.Add(product.definition.id, successType);
    }
  }

  /// <summary>
  /// Only DuplicateTransaction is treated as a success and passed on to PurchaseDone. Every other
  /// failure reason invokes no callback and queues nothing.
  /// </summary>
  public static void PurchaseFailed(Product product, PurchaseFailureReason failureReason)
  {
    if (failureReason == PurchaseFailureReason.DuplicateTransaction)
      PurchaseDone(product, Marketplace.PurchaseSuccessType.succeed);
  }
}
class StoreSpecificPurchaseErrorCode { }
