/*
 * Filters map panels by name. An empty query shows every panel; otherwise only panels whose names
 * contain the query stay active, with case-sensitive matching. Start clears the filter.
 */
using UnityEngine;

public class mapsearchHandler : MonoBehaviour
{
    public GameObject[] maps_panel;
    void Start()
    {
        updateSearch(string.Empty); 
    }

    public void updateSearch(string mapName)
    {
        foreach (GameObject panel in maps_panel)
        {
            if(mapName == string.Empty)
            {
                panel.SetActive(true);
            }
            else
            {
                // For example, "ice" keeps "ice_cave" active but hides "Ice".
                if (panel.name.Contains(mapName))
                {
                    panel.SetActive(true);
                }
                else
                {
                    panel.SetActive(false);
                }
            }
        }
    }
}
