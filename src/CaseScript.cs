using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The case panel that CaseManager makes for each opening. The strip of ScrollScript items rolls
/// at scrollSpeed and slows to a stop; then one item of the case's class in
/// invManager.ClassCostValues lands in the inventory (knife cases 0-1, glove cases 2-3) and is shown.
/// </summary>
public class CaseScript : MonoBehaviour {

	public invManager inv_manager;
	public int currentCase;
	public Image finalDrop;
	public GameObject dropPan;
	public shopManager shop_manager;

	public bool openCase;
	public float scrollSpeed;
	public float startSpeed = -2000f;
	public float slowdown = 800f;
	public Image[] strip;

	private int dropIndex;

	void Start() {
		for(int i = 0; i < strip.Length; i++)
			strip[i].sprite = ItemSprite(RandomItem());
		dropIndex = RandomItem();
		scrollSpeed = startSpeed;
		openCase = true;
	}

	void Update() {
		if(!openCase)
			return;
		scrollSpeed = Mathf.Min(0f, scrollSpeed + slowdown * Time.deltaTime);
		if(scrollSpeed == 0f) {
			openCase = false;
			Drop();
		}
	}

	/// <summary>
	/// An item index of this case: each rarer subclass half as likely as the one before it.
	/// </summary>
	int RandomItem() {
		string[] tiers = inv_manager.ClassCostValues[currentCase].IndexClass;
		int tier = 0;
		while(tier < tiers.Length - 1 && Random.Range(0, 2) == 1)
			tier++;
		string[] items = tiers[tier].Split(',');
		return int.Parse(items[Random.Range(0, items.Length)]);
	}

	Sprite ItemSprite(int index) {
		return (currentCase < 2) ? inv_manager.knives_image[index] : inv_manager.gloves_image[index];
	}

	void Drop() {
		// Item IDs are the sprite index plus 1.
		if(currentCase < 2)
			inv_manager.AddItem(dropIndex + 1);
		else
			inv_manager.AddItemGloves(dropIndex + 1);
		finalDrop.sprite = ItemSprite(dropIndex);
		dropPan.SetActive(true);
		shop_manager.syncMoneyCount();
		Destroy(gameObject);
	}
}
