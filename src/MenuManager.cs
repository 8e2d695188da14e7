/*
 * Keeps a stack of game menus spawned from a prefab. Only the top menu is active, and each menu
 * below it is pushed one Layer deeper for every menu opened above it. Events fire when the stack
 * goes from empty to one menu and from one menu back to empty. Pressing Quit closes the top menu,
 * or quits the application when the top menu is the main menu.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;

public class MenuManager : MonoBehaviour
{
	public delegate void MenuEvent();
	public event MenuEvent OnFirstMenuOpened;
	public event MenuEvent OnLastMenuClosed;

	/// <summary>
	/// The top of the stack is the visible, active menu. The stack is created in Awake, so every
	/// member that touches it relies on Awake having run.
	/// </summary>
	private Stack<GameMenu> gameMenus;
	private static MenuManager instance = null;

	public bool BlockMenuCloseOnQuitPressed = false;

	public bool MenusActive
	{
		get
		{
			return (gameMenus.Count > 0);
		}
	}
	
	/// <summary>
	/// Returns the cached instance if there is one. Otherwise it uses the MenuManager on a scene
	/// object named "MenuManager", or one spawned from the Managers/MenuManager resource prefab.
	/// </summary>
	public static MenuManager Instance
	{
		get
        {
            if (instance == null)
            {
                GameObject s = GameObject.Find("MenuManager");
                if (s == null)
                {
                    GameObject n = Instantiate(Resources.Load("Managers/MenuManager")) as GameObject;
                    instance = n.GetComponent<MenuManager>();
                } else
                {
                    instance = s.GetComponent<MenuManager>();
                }
			}

            return instance;
        }
	}

	public static bool InstanceExists
	{
		get
		{
			return (instance != null);
		}
	}

	public GameMenu CreateGameMenu(string Title, string MenuText = "")
	{
		// The previous top menu is deactivated before the new one is pushed, and the opened event
		// fires only when the stack was empty.
		if(gameMenus.Count > 0)
			gameMenus.Peek().Active=false;
		else if(OnFirstMenuOpened != null)
			OnFirstMenuOpened();

		// Every menu already open moves one Layer deeper, while the new menu keeps whatever Layer
		// its prefab has.
		foreach(GameMenu g in gameMenus)
		{
			g.Layer++;
		}
		GameObject go = Instantiate(Resources.Load("Menu/DefaultGameMenu")) as GameObject;
		GameObject MenuItemViewer = GameObject.FindGameObjectWithTag("MenuItemViewer");

		// Without a tagged viewer, the menu stays at the scene root with the prefab's position.
		if (MenuItemViewer!=null){
			go.transform.parent = MenuItemViewer.transform;
			go.transform.localPosition = Vector3.zero;
		}

		GameMenu gm = go.GetComponent<GameMenu>();
		gm.MenuName = Title;
		gm.MenuText = MenuText;
		// Update checks this object name: a Title of "Main Menu" gives "Main Menu Game Menu",
		// which makes Quit close the application instead of the menu.
		gm.name = Title + " Game Menu";
		gameMenus.Push(gm);
		
		return gm;
	}

	/// <summary>
	/// Needs at least one open menu, because Pop on an empty Stack throws
	/// InvalidOperationException. It undoes CreateGameMenu by reactivating the new top and moving
	/// the remaining menus back one Layer.
	/// </summary>
	public void DestroyTopGameMenu()
	{
		GameMenu temp = gameMenus.Pop();
		temp.DestroyMenu();
		if(gameMenus.Count == 0)
		{
			if(OnLastMenuClosed != null)
				OnLastMenuClosed();
		} else
		{
			gameMenus.Peek().Active = true;
			foreach(GameMenu g in gameMenus)
			{
				g.Layer--;
			}
		}
	}

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
	}

	void Awake()
	{
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		gameMenus = new Stack<GameMenu>();
	}
	
	// Update is called once per frame
	void Update () {
		if(gameMenus.Count > 0 && Input.GetButtonDown("Quit"))
		{

			if(gameMenus.Peek().name != "Main Menu Game Menu")
			{
				DestroyTopGameMenu();
			}else
			{
				Application.Quit();
			}
			
			
		}
	
	}

	/// <summary>
	/// On a scene change, fires the closed event if any menus were open, then empties the stack
	/// without calling DestroyMenu on them.
	/// </summary>
	void OnLevelWasLoaded(){
		if(gameMenus != null)
		{
			if(gameMenus.Count > 0 && OnLastMenuClosed != null)
			{
				OnLastMenuClosed();
			}
			gameMenus.Clear();
		}
	}
}
