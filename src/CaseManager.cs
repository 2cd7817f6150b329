/*
 * Shows how many cases of each of four kinds the player owns, tracks the selected slot and enables
 * the two open buttons only when that kind is in stock. Opening spends one case through Globals,
 * spawns a case-opening panel under parent_panel, hands it the references it needs, and then
 * refreshes the counts and buttons.
 */
using UnityEngine;
using UnityEngine.UI;
public class CaseManager : MonoBehaviour {

	public Toggle[] cases_slots;
	public Text knivesCase_text,eliteknivesCase_text,glovesCase_text,eliteglovesCase_text;
	private int lastSel_slot;

	public Button openCase_btn, openCase_btn2;
	public GameObject opencase_panel,parent_panel;
	private CaseScript caseOpen_manager;
	public invManager inv_manager;

	public Image finalDrop;
	public GameObject dropPan;
	public shopManager shop_manager;

	/// <summary>
	/// Local copy of the four Globals counts, indexed by slot 0 to 3 in the same order as the
	/// labels.
	/// </summary>
	private int[] cases_count = new int[4] {0,0,0,0};

	public void Start () {
		updateCase_count ();
	}

	void updateCase_count(){
		cases_count [0] = Globals.CasesI_count;
		cases_count [1] = Globals.CasesII_count;
		cases_count [2] = Globals.CasesIII_count;
		cases_count [3] = Globals.CasesIV_count;

		knivesCase_text.text 		= Globals.CasesI_count.ToString();
		eliteknivesCase_text.text 	= Globals.CasesII_count.ToString();
		glovesCase_text.text 		= Globals.CasesIII_count.ToString();
		eliteglovesCase_text.text 	= Globals.CasesIV_count.ToString();

		selectSlot (lastSel_slot);
	}

	/// <summary>
	/// curr must be 0 to 3 because it indexes cases_count.
	/// </summary>
	public void selectSlot(int curr){
		lastSel_slot = curr;
		if (cases_count[lastSel_slot] < 1) {
			openCase_btn.interactable = false;
			openCase_btn2.interactable = false;
		} else {
			openCase_btn.interactable = true;
			openCase_btn2.interactable = true;
		}
	}

	public void deselectSlot(){
		lastSel_slot = 0;
		foreach (Toggle c in cases_slots) {
			c.isOn = false;
		}
		// Slot 0 is switched back on after all toggles are cleared; the button state is not
		// recomputed here.
		cases_slots [lastSel_slot].isOn = true;
	}

	public void openCase(){
		if (cases_count [lastSel_slot] > 0) {
			if (lastSel_slot == 0) {
				Globals.spendCasesI (1);
			}

			if (lastSel_slot == 1) {
				Globals.spendCasesII (1);
			}

			if (lastSel_slot == 2) {
				Globals.spendCasesIII (1);
			}

			if (lastSel_slot == 3) {
				Globals.spendCasesIV (1);
			}

			caseOpen_manager = Instantiate (opencase_panel,parent_panel.transform).GetComponent(typeof(CaseScript)) as CaseScript;
			caseOpen_manager.inv_manager = inv_manager;
			caseOpen_manager.currentCase = lastSel_slot;
			caseOpen_manager.finalDrop = finalDrop;
			caseOpen_manager.dropPan = dropPan;
			caseOpen_manager.shop_manager = shop_manager;
			caseOpen_manager = null;
			// Runs after the spend, so the buttons reflect the reduced count; opening the last
			// case of a kind disables them.
			updateCase_count ();
		}
	}
}
