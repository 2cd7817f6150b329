/*
 * Spawns the wheel prefab under parent_panel and gives its RouletteScript the shop manager.
 */
using UnityEngine;

public class roulleteManager : MonoBehaviour
{
    public shopManager shop_manager;
    public GameObject parent_panel;
    public GameObject wheelOpen_panel;
    RouletteScript wheelOpen_manager;

    public void openWheel()
    {
        wheelOpen_manager = Instantiate(wheelOpen_panel, parent_panel.transform).GetComponent(typeof(RouletteScript)) as RouletteScript;
        wheelOpen_manager.shop_manager = shop_manager;
        // Cleared so no reference to the spawned panel is kept.
        wheelOpen_manager = null;
    }
}
