/*
 * Shows and edits the saved knife and glove inventories. Each category keeps an array of item IDs
 * in PlayerPrefs, where 0 marks an empty slot and items sit packed from slot 0; the equipped item
 * is stored as both its ID and its slot. Selecting a slot prices it through GetClassID and the
 * ClassCostValues table and sets which buttons are usable. Equip, sell and add write the changed
 * values back and redraw through updateInv or updateInvGloves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class invManager : MonoBehaviour
{
	/// <summary>
	/// One price class: each IndexClass entry is a comma-separated list of item indices (ID minus
	/// one), and costs holds the price text for the entry at the same position.
	/// </summary>
	[System.Serializable]
	public class ClassCosts
	{
		public string name;
		public string[] IndexClass;
		public string[] costs;
	}
    public ClassCosts[] ClassCostValues;
	public int[] knives_slotsID;
	public int[] gloves_slotsID;
	public Text[] cost_texts;
	public GameObject[] knives_checks;
	public GameObject[] gloves_checks;
	public Toggle[] knives_slots;
	public Toggle[] gloves_slots;
	public Image[] knives_images;
	public Image[] gloves_images;
	public Sprite[] knives_image;
	public Sprite[] gloves_image;
	public int curr_invID;
	public int curr_invSlot;
	public int lastSel_slot;
	public int curr_invIDGloves;
	public int curr_invSlotGloves;
	public int lastSel_slotGloves;
	public int invKnives_count;
	public int invGloves_count;
	public Button equipitem_btn;
	public Button sellitem_btn;
	public Button equipitem_btnGloves;
	public Button sellitem_btnGloves;
	public shopManager _shM;

	/// <summary>
	/// Price of the last selected slot, set by CountCost and paid out by either sell method.
	/// </summary>
	private int sellcost;

	public void Start()
	{
		updateInv();
		updateInvGloves();
	}

	private void updateInv()
	{
		curr_invID = PlayerPrefs.GetInt("curr_invID");
		curr_invSlot = PlayerPrefs.GetInt("curr_invSlot");
		invKnives_count = PlayerPrefs.GetInt("invKnives_count");
		knives_slotsID =  PlayerPrefsX.GetIntArray("knives_slotsID");
		// A saved array of 25 is padded with zeros at indices 25 to 49, so it grows to 50 slots
		// and is written back.
		if(knives_slotsID.Length == 25) {
			List<int> tempArray = new List<int>(knives_slotsID);
			tempArray.Insert(25, 0);
			tempArray.Insert(26, 0);
			tempArray.Insert(27, 0);
			tempArray.Insert(28, 0);
			tempArray.Insert(29, 0);
			tempArray.Insert(30, 0);
			tempArray.Insert(31, 0);
			tempArray.Insert(32, 0);
			tempArray.Insert(33, 0);
			tempArray.Insert(34, 0);
			tempArray.Insert(35, 0);
			tempArray.Insert(36, 0);
			tempArray.Insert(37, 0);
			tempArray.Insert(38, 0);
			tempArray.Insert(39, 0);
			tempArray.Insert(40, 0);
			tempArray.Insert(41, 0);
			tempArray.Insert(42, 0);
			tempArray.Insert(43, 0);
			tempArray.Insert(44, 0);
			tempArray.Insert(45, 0);
			tempArray.Insert(46, 0);
			tempArray.Insert(47, 0);
			tempArray.Insert(48, 0);
			tempArray.Insert(49, 0);
			knives_slotsID = tempArray.ToArray();
			PlayerPrefsX.SetIntArray("knives_slotsID", knives_slotsID);
			PlayerPrefs.Save();
		}
		for(int i = 0; i < knives_slots.Length; i++)
		{
			knives_checks[i].SetActive(false);
			// Non-empty slots show their toggle and the sprite at ID minus one, e.g. ID 3 uses
			// knives_image[2]; the check marks only the equipped ID in the equipped slot, so a
			// duplicate elsewhere stays unchecked.
			if(knives_slotsID[i] != 0) {
				knives_slots[i].gameObject.SetActive(true);
				knives_images[i].gameObject.SetActive(true);
				knives_images[i].sprite = knives_image[(knives_slotsID[i] - 1)];
				if(knives_slotsID[i] == curr_invID && i == curr_invSlot) {
					knives_checks[i].SetActive(true);
				}
			} else {
				knives_slots[i].gameObject.SetActive(false);
				knives_images[i].gameObject.SetActive(false);
				knives_images[i].sprite = null;
			}
		}
		// Redrawing ends with no slot selected and both buttons disabled.
		deselectSlot();
	}
	private void updateInvGloves()
	{
		curr_invIDGloves = PlayerPrefs.GetInt("curr_invIDGloves");
		curr_invSlotGloves = PlayerPrefs.GetInt("curr_invSlotGloves");
		invGloves_count = PlayerPrefs.GetInt("invGloves_count");
		gloves_slotsID =  PlayerPrefsX.GetIntArray("gloves_slotsID");
		if(gloves_slotsID.Length == 25) {
			List<int> tempArray = new List<int>(gloves_slotsID);
			tempArray.Insert(25, 0);
			tempArray.Insert(26, 0);
			tempArray.Insert(27, 0);
			tempArray.Insert(28, 0);
			tempArray.Insert(29, 0);
			tempArray.Insert(30, 0);
			tempArray.Insert(31, 0);
			tempArray.Insert(32, 0);
			tempArray.Insert(33, 0);
			tempArray.Insert(34, 0);
			tempArray.Insert(35, 0);
			tempArray.Insert(36, 0);
			tempArray.Insert(37, 0);
			tempArray.Insert(38, 0);
			tempArray.Insert(39, 0);
			tempArray.Insert(40, 0);
			tempArray.Insert(41, 0);
			tempArray.Insert(42, 0);
			tempArray.Insert(43, 0);
			tempArray.Insert(44, 0);
			tempArray.Insert(45, 0);
			tempArray.Insert(46, 0);
			tempArray.Insert(47, 0);
			tempArray.Insert(48, 0);
			tempArray.Insert(49, 0);
			gloves_slotsID = tempArray.ToArray();
			PlayerPrefsX.SetIntArray("gloves_slotsID", gloves_slotsID);
			PlayerPrefs.Save();
		}
		for(int i = 0; i < gloves_slots.Length; i++)
		{
			gloves_checks[i].SetActive(false);
			if(gloves_slotsID[i] != 0) {
				gloves_slots[i].gameObject.SetActive(true);
				gloves_images[i].gameObject.SetActive(true);
				gloves_images[i].sprite = gloves_image[(gloves_slotsID[i] - 1)];
				if(gloves_slotsID[i] == curr_invIDGloves && i == curr_invSlotGloves) {
					gloves_checks[i].SetActive(true);
				}
			} else {
				gloves_slots[i].gameObject.SetActive(false);
				gloves_images[i].gameObject.SetActive(false);
				gloves_images[i].sprite = null;
			}
		}
		deselectSlotGloves();
	}
	public void deselectSlot()
	{
		lastSel_slot = 0;
		foreach(Toggle slot in knives_slots)
		{
			slot.isOn = false;
		}
		equipitem_btn.interactable = false;
		sellitem_btn.interactable = false;
	}

	public void deselectSlotGloves()
	{
		lastSel_slotGloves = 0;
		foreach(Toggle slot in gloves_slots)
		{
			slot.isOn = false;
		}
		equipitem_btnGloves.interactable = false;
		sellitem_btnGloves.interactable = false;
	}

	public void selectSlot_knives(int curr)
	{
		lastSel_slot = curr;
		CountCost(0);
		// The equipped slot can be neither equipped nor sold again; slot 0 can be equipped but
		// never sold.
		if(curr_invID == knives_slotsID[lastSel_slot] && curr_invSlot == lastSel_slot) {
			equipitem_btn.interactable = false;
			sellitem_btn.interactable = false;
		} else {
			equipitem_btn.interactable = true;
			if(lastSel_slot != 0) {
				sellitem_btn.interactable = true;
			} else {
				sellitem_btn.interactable = false;
			}
		}
	}

	public void selectSlot_gloves(int curr)
	{
		lastSel_slotGloves = curr;
		CountCost(1);
		if(curr_invIDGloves == gloves_slotsID[lastSel_slotGloves] && curr_invSlotGloves == lastSel_slotGloves) {
			equipitem_btnGloves.interactable = false;
			sellitem_btnGloves.interactable = false;
		} else {
			equipitem_btnGloves.interactable = true;
			if(lastSel_slotGloves != 0) {
				sellitem_btnGloves.interactable = true;
			} else {
				sellitem_btnGloves.interactable = false;
			}
		}
	}

	public void EquipItem()
	{
		curr_invID = knives_slotsID[lastSel_slot];
		curr_invSlot = lastSel_slot;
		PlayerPrefs.SetInt("curr_invID", curr_invID);
		PlayerPrefs.SetInt("curr_invSlot", curr_invSlot);
		PlayerPrefs.Save();
		// Reselecting disables the buttons for the now-equipped slot, then updateInv moves the
		// check and clears the selection.
		selectSlot_knives(lastSel_slot);
		updateInv();
	}

	public void EquipItemGloves()
	{
		curr_invIDGloves = gloves_slotsID[lastSel_slotGloves];
		curr_invSlotGloves = lastSel_slotGloves;
		PlayerPrefs.SetInt("curr_invIDGloves", curr_invIDGloves);
		PlayerPrefs.SetInt("curr_invSlotGloves", curr_invSlotGloves);
		PlayerPrefs.Save();
		selectSlot_gloves(lastSel_slotGloves);
		updateInvGloves();
	}

	public void SellItem()
	{
		// The sold entry is removed and a 0 appended, keeping the length and the items packed,
		// e.g. [3,7,5,0…] selling slot 1 gives [3,5,0,0…].
		List<int> tempArray = new List<int>(knives_slotsID);
		tempArray.RemoveAt(lastSel_slot);
		tempArray.Add(0);
		knives_slotsID = tempArray.ToArray();
		invKnives_count--;
		// An equipped item after the sold slot shifts down one: if slot 2 held the equipped ID 5
		// and slot 1 is sold, curr_invSlot becomes 1.
		if(curr_invSlot > lastSel_slot) {
			curr_invSlot--;
			PlayerPrefs.SetInt("curr_invSlot", curr_invSlot);
		}
		// sellcost comes from the CountCost run when the slot was selected.
		Globals.receivePoints(sellcost);

		PlayerPrefs.SetInt("invKnives_count", invKnives_count);
		PlayerPrefsX.SetIntArray("knives_slotsID", knives_slotsID);
		PlayerPrefs.Save();

		_shM.syncMoneyCount();
		updateInv();
	}

	public void SellItemGloves()
	{
		// Same removal and shift as SellItem, on the glove arrays.
		List<int> tempArray = new List<int>(gloves_slotsID);
		tempArray.RemoveAt(lastSel_slotGloves);
		tempArray.Add(0);
		gloves_slotsID = tempArray.ToArray();
		invGloves_count--;
		if(curr_invSlotGloves > lastSel_slotGloves) {
			curr_invSlotGloves--;
			PlayerPrefs.SetInt("curr_invSlotGloves", curr_invSlotGloves);
		}
		Globals.receivePoints(sellcost);

		PlayerPrefs.SetInt("invGloves_count", invGloves_count);
		PlayerPrefsX.SetIntArray("gloves_slotsID", gloves_slotsID);
		PlayerPrefs.Save();

		_shM.syncMoneyCount();
		updateInvGloves();
	}

	public void AddItem(int itemID)
	{
		// The next free slot is the one at index invKnives_count; once 50 items are held, the call
		// does nothing.
		if(invKnives_count + 1 <= 50) {
			knives_slotsID[invKnives_count] = itemID;
			invKnives_count++;
			PlayerPrefs.SetInt("invKnives_count", invKnives_count);
			PlayerPrefsX.SetIntArray("knives_slotsID", knives_slotsID);
			PlayerPrefs.Save();
			updateInv();
		}
	}

	public void AddItemGloves(int itemID)
	{
		if(invGloves_count + 1 <= 50) {
			gloves_slotsID[invGloves_count] = itemID;
			invGloves_count++;
			PlayerPrefs.SetInt("invGloves_count", invGloves_count);
			PlayerPrefsX.SetIntArray("gloves_slotsID", gloves_slotsID);
			PlayerPrefs.Save();
			updateInvGloves();
		}
	}
	/// <summary>
	/// Returns the class and entry indices whose IndexClass list contains value, or {0, 0} when
	/// nothing matches.
	/// </summary>
	private int[] GetClassID(string value, int type)
    {
        bool found = false;
		int[] classID = new int[2];
		
		// Knives (type 0) scan every class; gloves (type 1) start at class 2 and stop one before
		// the end, e.g. with 4 classes they scan only class 2.
		for (int iClass = (type * 2); iClass < (ClassCostValues.Length - type); ++iClass)
		{
            for (int iSubclass = 0; iSubclass < ClassCostValues[iClass].IndexClass.Length; ++iSubclass)
			{
				// Matching is exact text within the comma list, so "1" does not match "10".
				if (System.Array.IndexOf(ClassCostValues[iClass].IndexClass[iSubclass].Split(','), value) >= 0) {
					classID[0] = iClass;
					classID[1] = iSubclass;
					found = true;
					break;
				}
			}
			if(found)
				break;
		}
		return classID;
	}
	void CountCost(int t) {
		// The slot's ID minus one, as text, is the value searched for; an empty slot becomes "-1".
		int[] curr_classID = GetClassID((((t == 0)?knives_slotsID[lastSel_slot]:gloves_slotsID[lastSel_slotGloves]) - 1).ToString(), t);
		
		// The price text must parse as an int, or int.Parse throws and the selection stops before
		// the buttons are updated.
		sellcost = int.Parse(ClassCostValues[curr_classID[0]].costs[curr_classID[1]]);

		// Both label groups show the same price: the first two texts as a confirm prompt, the next
		// two with a BP suffix, so cost_texts needs at least four entries.
		for (int tc = 0; tc < 2; ++tc) {
			cost_texts[tc].text = "Confirm\n\nSell Weapon, " + (sellcost).ToString();
		}
		for (int tc = 2; tc < 4; ++tc) {
			cost_texts[tc].text = "Sell\n\n\n" + (sellcost).ToString() + " BP";
		}
    }
}
