/*
 * Builds an On/Off submenu for one option. CreateToggleMenuOption, used as a menu callback,
 * creates a new game object, adds this component and copies the callbacks and title from
 * ToggleData onto it. Start then creates the menu, whose On and Off items carry those callbacks as
 * their data, and ToggleOption runs the chosen one and closes.
 */
using UnityEngine;

public class ToggleMenu : MonoBehaviour 
{
    /// <summary>
    /// Bundles both callbacks and the title so they fit through a menu item's single data object.
    /// </summary>
    public struct ToggleData
    {
        public GameMenuItem.MenuCallback ToggleOn;
        public GameMenuItem.MenuCallback ToggleOff;
        public string OptionName;

        public ToggleData(GameMenuItem.MenuCallback On, GameMenuItem.MenuCallback Off, string OptionName)
        {
            this.ToggleOn = On;
            this.ToggleOff = Off;
            this.OptionName = OptionName;
        }
    }

    public GameMenuItem.MenuCallback ToggleOn;
    public GameMenuItem.MenuCallback ToggleOff;
    public string OptionName = "Toggle Option";

    private GameMenu menuItem;

    void Start()
    {
        name = "Toggle Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu( OptionName, "" );
        menuItem.CreateMenuItem( "On", ToggleOption, ToggleOn, true);
        menuItem.CreateMenuItem( "Off", ToggleOption, ToggleOff, true);
        menuItem.CreateMenuItem("Cancel", CloseMenu);

        menuItem.OnMenuDestroyed += OnMenuClosed;
    }

    private void ToggleOption( object whichEvent )
    {
        GameMenuItem.MenuCallback ToggleFunction = (GameMenuItem.MenuCallback)whichEvent;
        // A null callback is skipped, but the menu still closes.
        if( ToggleFunction != null )
        {
            ToggleFunction( null );
        }
        CloseMenu();
    }

    private void CloseMenu( object data = null )
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }
    private void OnMenuClosed()
    {
        Destroy( gameObject );
    }

    static public void CreateToggleMenuOption( object data )
    {
        GameObject menuOption = new GameObject( "Toggle Menu Option" );
        ToggleMenu toggleMenu =  menuOption.AddComponent<ToggleMenu>();
        // data must be a boxed ToggleData; any other type makes this unboxing cast throw
        // InvalidCastException.
        ToggleData toggleData = (ToggleData)data;
        // Fields are set right after AddComponent, before Start runs, so Start builds the menu
        // with these values.
        toggleMenu.ToggleOn = toggleData.ToggleOn;
        toggleMenu.ToggleOff = toggleData.ToggleOff;
        toggleMenu.OptionName = toggleData.OptionName;


    }
}
