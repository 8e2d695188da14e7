/*
 * Shows a Yes/No confirmation menu and runs a stored callback with stored data when Yes is chosen.
 * StartAction wraps an action in a callback that instantiates the confirmation prefab and fills in
 * the action, data and text, and the prefab's Start then builds the menu. Yes runs the action and
 * closes the top menu, No only closes it, and the menu's destruction destroys this object.
 */
using UnityEngine;

public class ConfirmMenu : MonoBehaviour
{
	public GameMenuItem.MenuCallback AcceptEvent;
	public object AcceptEventData;

	private GameMenu menuItem;
	/// <summary>
	/// Empty means the default warning is shown; StartAction or SetConfirmationText fills it before
	/// Start runs.
	/// </summary>
	private string menuTextToBeSet = string.Empty;
	
	void Start()
	{
		name = "Confirm Menu Game Logic";
		menuItem = MenuManager.Instance.CreateGameMenu("Confirmation",
                                (menuTextToBeSet == string.Empty) ? "Are you sure?\nGame progress may be lost." : menuTextToBeSet);
		
		menuItem.CreateMenuItem("Yes", ActivateOption);
		menuItem.CreateMenuItem("No", CloseMenu);
		menuItem.OnMenuDestroyed += OnMenuClosed;
	}
	
	void Update() {}
	
	public void SetConfirmationText(string text)
	{
		if (menuItem != null)
		{
			menuItem.MenuText = text;
		}
		else
		{
			menuTextToBeSet = text;
		}
	}
	
	void OnMenuClosed()
	{
		Destroy(gameObject);
	}
	
	void CloseMenu(object data = null)
	{
		MenuManager.Instance.DestroyTopGameMenu();
	}
	
	void ActivateOption(object data)
	{
		if (AcceptEvent != null)
		{
			AcceptEvent(AcceptEventData);
		}
		else
		{
			Debug.LogError("Accepted confirmation, but no event was set!");
		}
		CloseMenu();
	}
	
	public static GameMenuItem.MenuCallback StartAction(GameMenuItem.MenuCallback action, object dataPassedToAction = null,
                                                        string menuText = "")
	{
		
		// The argument the menu item passes in is ignored; the action receives dataPassedToAction
		// instead.
		GameMenuItem.MenuCallback retFunction = delegate (object dataPassedToCreateConfirmationCallback)
		{
			GameObject confirmationMenu = (GameObject) Instantiate(Resources.Load("Menu/ConfirmationMenu"));
			confirmationMenu.GetComponent<ConfirmMenu>().AcceptEvent = action;
			confirmationMenu.GetComponent<ConfirmMenu>().AcceptEventData = dataPassedToAction;
			if (menuText != string.Empty)
			{
				confirmationMenu.GetComponent<ConfirmMenu>().menuTextToBeSet = menuText;
			}
		};
		
		return retFunction;
	}
}
