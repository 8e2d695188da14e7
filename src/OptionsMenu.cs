/*
 * Builds the top Options menu; each entry's data string names a prefab under Menu/OptionsSubmenus
 * that is instantiated to open that submenu, and this object is destroyed together with its menu.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour 
{
    private GameMenu menuItem;
    
    void Start()
    {
        name = "Options Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu( "Options", "" );
        menuItem.CreateMenuItem("Graphics   >", OpenSubmenu, "Graphics", true);
        menuItem.CreateMenuItem("Mouse Sensitivity   >", OpenSubmenu, "Input", true);
        menuItem.CreateMenuItem("Sound   >", OpenSubmenu, "Sound", true);
        menuItem.CreateMenuItem("Gameplay   >", OpenSubmenu, "Gameplay", true);
        menuItem.CreateMenuItem( "Back", CloseMenu );

        menuItem.OnMenuDestroyed += OnMenuClosed;
    }

    private void CloseMenu( object data = null )
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }
    private void OpenSubmenu( object data )
    {
        string fileToLoad = data as string;
        // E.g. data "Input" loads and instantiates Menu/OptionsSubmenus/Input.
        Instantiate( Resources.Load( "Menu/OptionsSubmenus/" + fileToLoad ) );
    }
    private void OnMenuClosed()
    {
        Destroy( gameObject );
    }
}
