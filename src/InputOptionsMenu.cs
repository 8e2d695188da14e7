/*
 * Shows a sensitivity menu with choices 5 down to 1, stores the chosen value in player settings
 * and closes the menu; the helper object destroys itself along with its menu.
 */
using UnityEngine;

public class InputOptionsMenu : MonoBehaviour
{
    private GameMenu menuItem;

    void Start()
    {
        name = "Input Options Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu( "Sensitivity", "" );
        menuItem.CreateMenuItem( "5 - High", SetSensitivity, 5, true );
        menuItem.CreateMenuItem("4", SetSensitivity, 4, true);
        menuItem.CreateMenuItem("3", SetSensitivity, 3 , true);
        menuItem.CreateMenuItem("2", SetSensitivity, 2, true);
        menuItem.CreateMenuItem("1 - Low", SetSensitivity, 1, true);
        menuItem.CreateMenuItem( "Back", CloseMenu );
        // Items run from 5 at index 0 to 1 at index 4, so 5 minus the stored value selects its
        // item; e.g. 3 gives index 2.
        menuItem.ActiveOption = 5 - PlayerDataManager.Instance.playerSettings.MouseSensitivity;

        menuItem.OnMenuDestroyed += OnMenuClosed;
    }

    private void SetSensitivity( object amount )
    {
        int sens = (int)amount;
        PlayerDataManager.Instance.playerSettings.MouseSensitivity = sens;
        CloseMenu( null );
    }
    private void CloseMenu( object data = null )
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }
    private void OnMenuClosed()
    {
        Destroy( gameObject );
    }
}
