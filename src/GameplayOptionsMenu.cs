/*
 * Builds the gameplay options menu with slow motion and zoom toggles, a save reset and Back. The
 * toggles write flags on PlayerDataManager's handicaps, and closing the menu destroys this object.
 */
using UnityEngine;

public class GameplayOptionsMenu : MonoBehaviour
{
    private GameMenu menuItem;

    void Start()
    {
        name = "Gameplay Options Menu Game Logic";

        menuItem = MenuManager.Instance.CreateGameMenu("Gameplay", string.Empty);
        menuItem.CreateMenuItem("Slow-Mo   >", ToggleMenu.CreateToggleMenuOption, new ToggleMenu.ToggleData(SlowMoOn, SlowMoOff, "Slow Motion"));
        menuItem.CreateMenuItem("Screen Zoom   >", ToggleMenu.CreateToggleMenuOption, new ToggleMenu.ToggleData(ZoomOn, ZoomOff, "Zoom"));

        // The reset is offered only in scene index 1; in other scenes it is added as an
        // unavailable item.
        if (Application.loadedLevel == 1)
        {
            // There are two nested confirmations: Yes on the first opens the second, and Yes on
            // the second runs ResetSaveData.
            menuItem.CreateMenuItem("Reset Save Data   >", ConfirmMenu.StartAction(
                ConfirmMenu.StartAction(ResetSaveData, null, "Are you REALLY sure?"), null, "Are you sure?\nTHIS ACTION IS IRREVERSIBLE!"));
        }
        else
        {
            menuItem.CreateMenuItem("Reset Save Data   >");
        }

        menuItem.CreateMenuItem("Back", CloseMenu);
        menuItem.OnMenuDestroyed += OnMenuClosed;
    }

    void CloseMenu(object data = null)
    {
        MenuManager.Instance.DestroyTopGameMenu();
    }

    void OnMenuClosed()
    {
        Destroy(gameObject);
    }

    void ResetSaveData(object data)
    {
        PlayerDataManager.Instance.ResetSaveData();
        // Together with the close the confirmation makes after its accept, this makes two
        // DestroyTopGameMenu calls.
        CloseMenu();
    }

    void SlowMoOn(object data)
    {
        PlayerDataManager.Instance.playerHandicaps.SlowMotion = true;
    }

    void SlowMoOff(object data)
    {
        PlayerDataManager.Instance.playerHandicaps.SlowMotion = false;
    }

    void ZoomOn(object data)
    {
        PlayerDataManager.Instance.playerHandicaps.Zoom = true;
    }

    void ZoomOff(object data)
    {
        PlayerDataManager.Instance.playerHandicaps.Zoom = false;
    }
}
