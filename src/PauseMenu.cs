/*
 * Builds the Pause menu: Resume pops it, Options and How To Play instantiate menu prefabs from
 * Resources, and the level-changing entries go through ConfirmMenu.StartAction with a level index
 * that is later passed to ChangeLevelTo. The object destroys itself when its menu is destroyed.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour 
{
    private GameMenu menuItem;

    void Start()
    {
        name = "Pause Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu( "Pause", "" );
        menuItem.CreateMenuItem( "Resume Game", CloseMenu );
        menuItem.CreateMenuItem( "Restart Game", ConfirmMenu.StartAction(ChangeLevelTo, 2) );
        menuItem.CreateMenuItem("Options   >", OptionsMenu);
        menuItem.CreateMenuItem("How To Play", CreateHowToPlayMenu);
        menuItem.CreateMenuItem("Credits", ConfirmMenu.StartAction(ChangeLevelTo, 4));
        menuItem.CreateMenuItem( "Main Menu", ConfirmMenu.StartAction(ChangeLevelTo, 1) );

        menuItem.OnMenuDestroyed += OnMenuClosed;
    }

    void Update()
    {
    }

    private void CreateHowToPlayMenu(object data = null)
    {
        Instantiate(Resources.Load("Menu/HowToPlayMenu"));
    }

    private void OnMenuClosed()
    {
        Destroy( gameObject );
    }

    private void GoToMainMenu( object data = null )
    {
        Application.LoadLevel(3);
    }

    private void CloseMenu( object data = null )
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }
    private void OptionsMenu( object data = null )
    {
        Instantiate( Resources.Load( "Menu/OptionsMenu" ) );
    }

    private void ChangeLevelTo( object data )
    {
        // data is the boxed int handed to StartAction, e.g. 2 for Restart Game, 4 for Credits or 1
        // for Main Menu.
        Application.LoadLevel( (int)data );
    }

    private void ExitGame( object data )
    {
        Application.Quit();
    }
}
