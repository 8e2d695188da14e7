/*
 * Shows a how-to-play display over the menu with only a Back item, and hides objects tagged
 * ToBeRemovedOnHTP while it is open. Any key, or a left click on release, closes the top menu. The
 * menu's destruction removes the display and reactivates the hidden objects.
 */
using UnityEngine;

public class HowToPlayMenu : MonoBehaviour
{
    public Texture2D AndroidHowToPlayTexture;

    private GameMenu menuItem;
    private GameObject howToPlayObject = null;
    private GameObject[] toReactivate;

    void Start()
    {
        name = "How To Play Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu(string.Empty, string.Empty);
        menuItem.CreateMenuItem("Back", CloseMenu);
        menuItem.OnMenuDestroyed += OnMenuClosed;

        // Instantiate the how-to-play display
        howToPlayObject = (GameObject)Instantiate(Resources.Load("Menu/HowToPlayObject"));

        GameObject marker = GameObject.FindGameObjectWithTag("MenuItemViewer");
        // Without a MenuItemViewer marker, the display stays where the prefab puts it.
        if (marker != null)
        {
            howToPlayObject.transform.parent = marker.transform;
            howToPlayObject.transform.localPosition = Vector3.zero + new Vector3(0.0f, 0.0f, 0.1f);
        }

        // Disable things with textmeshes that will potentially overlap with the how-to-play display
        toReactivate = GameObject.FindGameObjectsWithTag("ToBeRemovedOnHTP");
        foreach (GameObject g in toReactivate)
        {
            g.SetActive(false);
        }
    }

    void Update()
    {
        // Because the left button's press is excluded from anyKeyDown, a left click closes the
        // menu only when it is released.
        if ( (Input.anyKeyDown && !Input.GetMouseButtonDown(0)) || Input.GetMouseButtonUp(0) )
        {
            CloseMenu();
        }
    }

    void CloseMenu(object data = null)
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }

    void OnMenuClosed()
    {
        Destroy(gameObject);
        Destroy(howToPlayObject);
        // FindGameObjectsWithTag returns only active objects, so only those that were active at
        // Start are reactivated.
        foreach (GameObject g in toReactivate)
        {
            g.SetActive(true);
        }
    }
}
