/*
 * Shows a single Continue item shifted four units left; choosing it, or the menu being destroyed,
 * finishes the score updater's count and loads level 1.
 */
using UnityEngine;

public class ScoreMenu : MonoBehaviour
{
    private GameMenu menuItem;
    public ScoreUpdater scoreUpdater; 

	// Use this for initialization
	void Start ()
	{
        name = "Score Menu Game Logic";
        menuItem = MenuManager.Instance.CreateGameMenu( "", "" );
        menuItem.MenuDisplayOffset.x = -4f;
        menuItem.OnMenuDestroyed += OnMenuClosed;
        menuItem.CreateMenuItem( "Continue", Continue );
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

    private void Continue(object a = null)
    {
        scoreUpdater.QuickFinish();

        
        Application.LoadLevel(1);
    }
    private void OnMenuClosed()
    {
        // Destroying the menu by any route also continues to level 1.
        Continue();
    }
}
