/*
 * Builds a Graphics menu through MenuManager in Start, with On/Off toggle submenus for fullscreen,
 * shadows and anti-aliasing plus Resolution and Textures submenus. Each submenu choice writes one
 * setting and then pops the top menu through CloseMenu. When the Graphics menu itself is
 * destroyed, OnMenuClosed destroys this helper object.
 */
using UnityEngine;

public class GraphicsOptionsMenu : MonoBehaviour
{
    private GameMenu menuItem;

    void Start()
    {
        name = "Graphics Options Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu( "Graphics", "" );
        menuItem.CreateMenuItem( "Fullscreen  >", ToggleMenu.CreateToggleMenuOption, new ToggleMenu.ToggleData( FullscreenOn, FullscreenOff, "Fullscreen" ), true );
        menuItem.CreateMenuItem( "Resolution >", CreateResolutionOptionsMenu );
        menuItem.CreateMenuItem("Shadows  >", ToggleMenu.CreateToggleMenuOption, new ToggleMenu.ToggleData(ShadowsOn, ShadowsOff, "Shadows"), true);
        menuItem.CreateMenuItem("Anti Aliasing   >", ToggleMenu.CreateToggleMenuOption, new ToggleMenu.ToggleData(AAOn, AAOff, "Anti Aliasing"), true);
        menuItem.CreateMenuItem("Textures   >", CreateTextureOptionsMenu);
        menuItem.CreateMenuItem("Back", CloseMenu );

        // Ties this object's lifetime to its menu, so it is removed whenever the menu goes away.
        menuItem.OnMenuDestroyed += OnMenuClosed;
    }

    private void ShadowsOn( object data )
    {
        // The Shadows option switches the deferred rendering setting rather than a shadow value.
        PlayerDataManager.Instance.playerSettings.UseDeferred = true;
    }
    private void ShadowsOff( object data )
    {
        PlayerDataManager.Instance.playerSettings.UseDeferred = false;
    }

    private void AAOn( object data )
    {
        // 2 asks for 2x multisampling; AAOff's 0 turns multisampling off.
        QualitySettings.antiAliasing = 2;
    }
    private void AAOff( object data )
    {
        QualitySettings.antiAliasing = 0;
    }
    private void FullscreenOn( object data )
    {
        Screen.fullScreen = true;
    }
    private void FullscreenOff( object data )
    {
        Screen.fullScreen = false;
    }
    private void CloseMenu( object data = null )
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }
    private void OnMenuClosed()
    {
        Destroy( gameObject );
    }

    void CreateTextureOptionsMenu( object a )
    {
        GameMenu menu = MenuManager.Instance.CreateGameMenu( "Textures", "" );
        // The third argument comes back to SetTextureQuality as its data object: false for normal,
        // true for low.
        menu.CreateMenuItem("Normal Quality", SetTextureQuality, false, true);
        menu.CreateMenuItem("Low Quality", SetTextureQuality, true, true);
        menu.CreateMenuItem("Cancel", CloseMenu);
    }
    void SetTextureQuality(object o_low)
    {
        bool low = (bool)o_low;
        if (low)
        {
            // A limit of 1 skips the top mipmap level, so textures load at half resolution; 0 uses
            // full resolution.
            QualitySettings.masterTextureLimit = 1;
        }
        else
        {
            QualitySettings.masterTextureLimit = 0;
        }
        // Pops only the Textures submenu, leaving the Graphics menu on top.
        CloseMenu(null);
    }

    void CreateResolutionOptionsMenu( object a )
    {
        GameMenu menu = MenuManager.Instance.CreateGameMenu( "Resolution", "" );

        var resolutions = Screen.resolutions;
        var currentResolution = Screen.currentResolution;
        // index counts items in the order they are added, so it matches each resolution's menu
        // position; Cancel is appended after the loop.
        int index = 0;
        foreach(Resolution res in resolutions)
        {
            string s = res.width + " x " + res.height;
            menu.CreateMenuItem(s, ChangeResolutionTo, res, true);
            if(res.width == currentResolution.width && res.height == currentResolution.height)
            {
                // If several entries share the current width and height, the last one becomes the
                // active option.
                menu.ActiveOption = index;
            }
            index++;
        }
        
        menu.CreateMenuItem("Cancel", CloseMenu);
    }
    void ChangeResolutionTo(object o_rez)
    {
        // The data is the boxed Resolution stored when its item was created.
        Resolution rez = (Resolution)o_rez;
        // Keeps the current fullscreen state while changing size.
        Screen.SetResolution(rez.width, rez.height, Screen.fullScreen);
        CloseMenu(null);
    }
}
