using UnityEngine;

public class MainMenu : MonoBehaviour
{
	private GameMenu menuItem;
	
	void Start()
	{
		name = "Main Menu Game Logic";
		
		CreateMenu();
		// The game is saved and time scale reset whenever the main menu starts.
		PlayerDataManager.Instance.SaveGame();
		Time.timeScale = 1.0f;
	}
	
	void Update() {}
	
	void CreateMenu()
	{
		// Create the game menu and the menu items
		menuItem = MenuManager.Instance.CreateGameMenu("Synchronicity", string.Empty);
		// Listen for the game menu to die to call close stuff.
		menuItem.OnMenuDestroyed += MenuDestroyed;
		
		menuItem.CreateMenuItem("Play Game", StartGame);
		menuItem.CreateMenuItem("How To Play", CreateHowToPlayMenu);
		menuItem.CreateMenuItem("Options   >", CreateOptionsMenu);
		
		// The 4 is a scene build index, cast back to int in ChangeLevelTo.
		menuItem.CreateMenuItem("Credits", ChangeLevelTo, 4);
	}
	
	void StartGame(object data = null)
	{
		// Start game
		InputManager.Instance.WantCursor = false;
		Application.LoadLevel(2);
	}
	
	void CreateOptionsMenu(object data = null)
	{
		Instantiate(Resources.Load("Menu/OptionsMenu"));
	}

	void CreateHowToPlayMenu(object data = null)
	{
		Instantiate(Resources.Load("Menu/HowToPlayMenu"));
	}
	
	void QuitGame(object data = null)
	{
		Application.Quit();
	}
	
	void TestMenuObject(object data)
	{
		if (data != null)
		{
			Debug.Log(data.ToString());
		}
	}
	
	void ScoreScreen(object data)
	{
		Application.LoadLevel(3);
	}
	
	void ChangeLevelTo(object data)
	{
		Application.LoadLevel((int)data);
	}

	/// <summary>
	/// Closing the main menu quits the game outside the editor.
	/// </summary>
	void MenuDestroyed()
	{
		// Quitting from inside the editor would close the editor, so the menu is rebuilt instead.
		if (Application.isEditor)
		{
			CreateMenu();
		}
		else
		{
			QuitGame();
		}
	}
}
