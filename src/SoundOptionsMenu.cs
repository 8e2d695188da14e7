/*
 * Builds the Sound menu with two toggle submenus whose On and Off callbacks write MusicEnabled and
 * SoundEffectsEnabled in player settings. Back pops the menu, and the object destroys itself when
 * its menu is destroyed.
 */
using UnityEngine;

public class SoundOptionsMenu : MonoBehaviour
{
    private GameMenu menuItem;

    void Start()
    {
        name = "Sound Options Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu( "Sound", "" );
        // ToggleData carries both callbacks and the title to ToggleMenu.CreateToggleMenuOption,
        // which builds the On/Off submenu for this option.
        menuItem.CreateMenuItem("Music  >", ToggleMenu.CreateToggleMenuOption, new ToggleMenu.ToggleData(BGMOn, BGMOff, "Music"), true);
        menuItem.CreateMenuItem("Sound Effects  >", ToggleMenu.CreateToggleMenuOption, new ToggleMenu.ToggleData(SFXOn, SFXOff, "Sound Effects"), true);
        menuItem.CreateMenuItem( "Back", CloseMenu );

        menuItem.OnMenuDestroyed += OnMenuClosed;
    }

    void Update()
    {
    }

    private void BGMOn( object data )
    {
        PlayerDataManager.Instance.playerSettings.MusicEnabled = true;
    }
    private void BGMOff( object data )
    {
        PlayerDataManager.Instance.playerSettings.MusicEnabled = false;
    }
    private void SFXOn( object data )
    {
        PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled = true;
    }
    private void SFXOff( object data )
    {
        PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled = false;
    }
    private void CloseMenu( object data )
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }
    private void OnMenuClosed()
    {
        Destroy( gameObject );
    }
}
