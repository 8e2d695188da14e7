using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class will be the most flexbile form of menu available to this game. Upon creation, Menu Items are required to
/// function properly, and one can be loaded whenever one is needed for display. If you're going to use 2 menus at
/// once, it is recommended that you use 2 different GameMenu components.
/// At the beginning of Start(), this subscribes to screen clicks from the InputManager. Keyboard and scroll input
/// is polled from the InputManager every frame.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GameMenu : MonoBehaviour
{
	// GUIStyle references for the title and text displayed to the user in the menu
	public GUIStyle MenuTitleStyle;
	public GUIStyle MenuTextStyle;
	
	// Public properties for the menu to use when creating Menu Items.
	// These properties are set so as to allow easy modification of the look of menus. 'MenuName' and 'MenuText'
	// can be changed at any time and the menu behaviors will dynamically change.
	public string MenuName;
	public string MenuText;

	public float MenuItemSize = .9f;
	public float HorizontalMovementScale = .15f;
	public float SelectedItemStandoutAmount = 1.0f;
	public Vector2 LayerStandoutAmount = new Vector2(2.0f, -2.0f);
	public Vector3 MenuDisplayOffset = Vector3.zero;
	public int MaxmimumMenuItemsShowing = 4;
	public float FadePower = 3.0f;
	public float touchScrollThreshold = 10.0f;
	public float menuScaleAmount = 1.5f;
	
	// AudioClips for all menu sounds, courtesy of playing on the audio component enclosed
	public AudioClip MenuMove;
	public AudioClip MenuEnter;
	public AudioClip MenuBack;
	public AudioClip MenuUnavailable;
	
	// Private members
	private int ActiveMenuOption = -1;
	private Rect MenuTitleLocation = new Rect(0f, 0f, 400f, 150f);
	private Rect MenuTextLocation = new Rect(0f, 0f, 450f, 100f);

	/// <summary>
	/// The GameMenuItems of this menu. Each holds a callback and the data passed to that callback when the item is
	/// activated. IE: A button with Label and Callback (say, function A) with data 4 would be created with
	/// CreateMenuItem("Button", A, 4), and A would receive 4 as its object argument.
	/// 
	/// If you wish to have a menu item that cannot be activated, you may create an unavailable menu item.
	/// 
	/// </summary>
	List<GameMenuItem> menuItems;
	
	// Private, non-serialized members
	private float MenuTweenOption;
	private int layer_;
	private float LayerTween;
	private bool active_;
	
	private float scrollAmount;

	private float screenWidth;
	private float screenHeight;
	
	// Events
	public event Action OnMenuDestroyed;

	/// <summary>
	/// Simple accessor for whether the menu is active or not. Used only for flagging whether there is an overlap issue.
	/// </summary>
	public bool Active
	{
		get
		{
			return active_;
		}
		set
		{
			active_ = value;
			if (value && PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled)
			{
				audio.PlayOneShot(MenuBack);
			}
		}
	}
	
	/// <summary>
	/// A simple accessor to let people know what layer of menus this menu is at, for the sake of layering. This value
	/// is mostly adjusted through the MenuManager, which can create menu items with new layers.
	/// </summary>
	public int Layer
	{
		get
		{
			return layer_;
		}
		set
		{
			layer_ = value;
		}
	}
	
	/// <summary>
	/// An accessor to allow the user to change the active menu item.
	/// </summary>
	public int ActiveOption
	{
		get
		{
			return ActiveMenuOption;
		}
		set
		{
			// Only the upper bound is checked, so negative values are stored as given.
			if (value >= menuItems.Count)
			{
				return;
			}
			ActiveMenuOption = value;
		}
	}
	
	// Enumerations
	private enum WrapMenuMovement { WrapMovement_True = 0, WrapMovement_False = 1 };
	
	/// <summary>
	/// Awake creates the list of <seealso cref="GameMenuItem"/>s and positions the menu for the current screen
	/// size. Menu items and their callbacks are added later through CreateMenuItem.
	/// </summary>
	void Awake()
	{
		menuItems = new List<GameMenuItem>();
		UpdateAspectRatioMenuOffset();
	}
	
	void Start()
	{
		active_ = true;
		layer_ = 0;

		InputManager.Instance.OnScreenClicked += OnScreenClicked;
	}

	void Update()
	{
		// Layout is recomputed only when the screen size changes.
		if (!Mathf.Approximately(Screen.width, screenWidth) || !Mathf.Approximately(Screen.height, screenHeight))
		{
			UpdateAspectRatioMenuOffset();
		}
		
		if (menuItems.Count == 0)
		{
			// An empty menu keeps the selection at -1. The early return skips input handling,
			// which would otherwise index an empty list.
			ActiveMenuOption = -1;
			return;
        }

		// Each frame moves 7% of the remaining distance toward the target, then snaps once the gap
		// is under 0.001.
		MenuTweenOption = TweenValue(MenuTweenOption, ActiveMenuOption, 0.07f);
		LayerTween = TweenValue(LayerTween, layer_, 0.1f);

		// Deeper layers fade out. With 4 items showing, layer 0 gives alpha 1, layer 1 gives
		// 0.75^3 ≈ 0.42, and layer 4 or more gives 0.
		float xAlpha = Mathf.Clamp((MaxmimumMenuItemsShowing - LayerTween) / MaxmimumMenuItemsShowing, 0.0f, 1.0f);
		xAlpha = Mathf.Pow(xAlpha, FadePower);

		for(int option = 0; option < menuItems.Count; option++)
		{
			if (option == ActiveMenuOption)
			{
				menuItems[option].SetSelected();
			}
			else
			{
				menuItems[option].SetUnselected();
			}
			menuItems[option].SetAlpha(xAlpha);

			float diffAmountFromSelected = MenuTweenOption - option;

			Vector3 difference = Vector3.zero;

			// Items farther from the selection curve left along a parabola. One step away moves
			// -0.15, two steps away move -0.6.
			float parabolaDifference = diffAmountFromSelected * diffAmountFromSelected;
			float oneMinusXAlpha = 1.0f - xAlpha;
			// The standout is 1 at the selected item and falls to 0 one step away.
			float selectedItemStandout = Mathf.Clamp(1.0f - Mathf.Abs(diffAmountFromSelected), 0.0f, 1.0f) * SelectedItemStandoutAmount;

			difference.x = -parabolaDifference * HorizontalMovementScale + (oneMinusXAlpha) * LayerStandoutAmount.x + selectedItemStandout;

			float aspectRatio = ((float)Screen.width) / ((float)Screen.height);
			// Wider screens push items left by 8 units for each unit of aspect ratio above 4:3. At
			// 16:9 that is about 3.56.
			difference.x -= Mathf.Max((aspectRatio - 4.0f/3.0f) * 8.0f, 0.0f); 
			
			difference.y = diffAmountFromSelected* MenuItemSize + (1.0f - xAlpha)*LayerStandoutAmount.y;
			difference.z = (1.0f - xAlpha)* 1.0f;
			
			difference += MenuDisplayOffset;

			menuItems[option].transform.localPosition = difference;

			Color newColor = Color.white;
			newColor.a = xAlpha;

			menuItems[option].GetComponent<GameMenuItem>().TextStyle.normal.textColor = newColor;
		}

		if (active_)
		{	
			// Decrement Menu when W is entered.
			if (InputManager.Instance.MenuUp)
			{
				MoveMenuSelectionUp(WrapMenuMovement.WrapMovement_True);
			}
			// Scrolling does not wrap, while keys do. A scroll and a key press in the same frame
			// both apply.
			if (InputManager.Instance.VerticalScroll > 0.0f)
			{				
				MoveMenuSelectionUp(WrapMenuMovement.WrapMovement_False);
			}
			
			// Increment Menu when S is entered.
			if (InputManager.Instance.MenuDown)
			{
				MoveMenuSelectionDown(WrapMenuMovement.WrapMovement_True);
			}
			if (InputManager.Instance.VerticalScroll < 0.0f)
			{				
				MoveMenuSelectionDown(WrapMenuMovement.WrapMovement_False);
			}

			// Calls the corresponding menu item method with the appropriate callback and delegated data. This is not
			//  necessarily the only way to enter a menu item, and something like touchscreens may call this method
			if (InputManager.Instance.MenuEnter)
			{
				ActivateMenuSelection();
			}
		}
	}

	void OnGUI()
	{
		if (active_)
		{
			GUI.Label(MenuTitleLocation, MenuName, MenuTitleStyle);
			GUI.Label(MenuTextLocation, MenuText, MenuTextStyle);
		}
	}
	
	/// <summary>
	/// Creates a new <seealso cref="GameMenuItem"/> with a function, Label, and the data the callback is to delegate.
	/// Items are appended below the ones already created.
	/// </summary>
	/// <param name="Label">
	/// The actual label to be displayed for the menu item. For example,  a "Return to Game" menu item would denote
	/// itself as "Return to Game". Items will not prevent two menu items from being created with same labels.
	/// </param>
	/// <param name="FunctionToCall">
	/// The callback invoked when the menu item is activated.
	/// </param>
	/// <param name="DataForFunction">
	/// The data passed to the callback; the callback is responsible for casting it to the expected type.
	/// </param>
	public void CreateMenuItem(string Label, GameMenuItem.MenuCallback FunctionToCall, object DataForFunction, bool available = true)
	{
		GameObject newMenuItem = (GameObject) Instantiate(Resources.Load("Menu/GameMenuItem"),
			new Vector3(-500.0f, 0.0f, 0.0f), Quaternion.identity);
		GameMenuItem newMenuItemScript = newMenuItem.GetComponent<GameMenuItem>();
		
		if (!newMenuItemScript)
		{
			Debug.LogError("GameMenuItem either doesn't exist or doesn't have a GameMenuItem component on it.");
			return;
		}
		
		newMenuItemScript.MenuItemText = Label;	
		newMenuItem.transform.parent = transform;
		newMenuItemScript.available = available;

		newMenuItemScript.Init(FunctionToCall, DataForFunction);
		
		// Select the first item if nothing is selected yet.
		if (ActiveMenuOption == -1)
		{
			ActiveMenuOption = 0;
		}
		
		menuItems.Add(newMenuItemScript);
		// The tween target is set past the end, so items animate in from below each time one is
		// added.
		MenuTweenOption = menuItems.Count + 5.0f;
	}
	
	public void CreateMenuItem(string Label)
	{
		CreateMenuItem(Label, null, null, false);
	}
	
	public void CreateMenuItem(string Label, GameMenuItem.MenuCallback FunctionToCall)
	{
		CreateMenuItem(Label, FunctionToCall, null, true);
	}
	
	float TweenValue(float begin, float end, float tweenAmount)
	{
		if (Mathf.Abs(end - begin) < 0.001f)
		{
			return end;
		}
		// This is an exponential ease, not a fixed-duration tween.
		return begin * (1.0f - tweenAmount) + tweenAmount * end; 
	}
	
	/// <summary>
	/// Takes the last bit of responsibility to destroy objects associated with the menu off of it's hands.
	/// </summary>
	public void DestroyMenu()
	{
		// Listeners run before the items and the menu are destroyed. Destroy is deferred to the
		// end of the frame, so the unsubscribe after it still runs.
		if (OnMenuDestroyed != null)
		{
			OnMenuDestroyed();
		}
		
		foreach (GameMenuItem toDestroy in menuItems)
		{
			Destroy(toDestroy.gameObject);
		}
		
		Destroy(gameObject);
		InputManager.Instance.OnScreenClicked -= OnScreenClicked;
	}

	/// <summary>
	/// Moves the selection up by one item, wrapping to the bottom if requested.
	/// </summary>
	private void MoveMenuSelectionUp(WrapMenuMovement wrap = WrapMenuMovement.WrapMovement_True)
	{
		bool selectionValidMove = true;
		
		--ActiveMenuOption;
		// Wrapping is checked only at exactly -1, which relies on the selection starting inside
		// the list.
		if (ActiveMenuOption == -1)
		{
			if (wrap == WrapMenuMovement.WrapMovement_True)
			{
				ActiveMenuOption = menuItems.Count - 1;
			}
			else
			{
				// Hitting the top without wrapping keeps the first item selected and plays no
				// sound.
				selectionValidMove = false;
				ActiveMenuOption = 0;
			}
		}
		
		if (selectionValidMove && PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled)
		{
			audio.PlayOneShot(MenuMove);
		}
	}
	
	/// <summary>
	/// Moves the selection down by one item, wrapping to the top if requested.
	/// </summary>
	private void MoveMenuSelectionDown(WrapMenuMovement wrap = WrapMenuMovement.WrapMovement_True)
	{
		bool selectionValidMove = true;
		
		++ActiveMenuOption;
		if (ActiveMenuOption == menuItems.Count)
		{
			if (wrap == WrapMenuMovement.WrapMovement_True)
			{
				ActiveMenuOption = 0;
			}
			else
			{
				selectionValidMove = false;
				ActiveMenuOption = menuItems.Count - 1;
			}
		}
		
		if (selectionValidMove && PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled)
		{
			audio.PlayOneShot(MenuMove);
		}
	}
	
	/// <summary>
	/// Callback for Event Response for InputManager's selection confirmation. 
	/// </summary>
	private void ActivateMenuSelection()
	{
		if (PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled)
		{
			// The sound depends on availability. Activate itself skips unavailable items.
			if (menuItems[ActiveMenuOption].available)
			{
				audio.PlayOneShot(MenuEnter);
			}
			else
			{
				audio.PlayOneShot(MenuUnavailable);
			}
		}
		// Activation runs as a coroutine, so the callback fires one frame later.
		StartCoroutine(menuItems[ActiveMenuOption].Activate());
	}
	
	/// <summary>
	/// A generic OnClick response, figuring out if a menu option is actually clicked; a click on an unselected item
	/// selects it, a click on the selected item activates it.
	/// </summary>
	/// <param name="clickPosition">
	/// The location on the screen (in actual screen space) where the user clicked.
	/// </param>
	void OnScreenClicked(Vector2 clickPosition)
	{
		if (!active_)
		{
			return;
		}
		GameObject UICamera = GameObject.FindGameObjectWithTag("UICamera");
		if (UICamera == null)
		{
			Camera mainCamera = Camera.mainCamera;
			if (mainCamera == null)
			{
				Debug.LogError("Tap on screen. Couldn't get UICamera or mainCamera. Aborting click.");
				return;
			}
			UICamera = mainCamera.gameObject;
		}
		
		Camera c = UICamera.GetComponent<Camera>();
		// The depth is the distance from the camera to the menu plane, so the click is projected
		// onto the menu's z.
		Vector3 clickVPPosition = c.ScreenToWorldPoint(new Vector3(clickPosition.x, clickPosition.y , MenuDisplayOffset.z - c.transform.position.z));
		
		for (int i = 0; i < menuItems.Count; i++)
		{
			GameMenuItem item = menuItems[i];

			// grab the position of the mesh for the item and build a click box around it
			
			Vector3 center = item.GetComponentInChildren<MeshFilter>().transform.position;
			
			// The click box is 13 × 0.7 world units around each item's mesh, scaled by
			// menuScaleAmount.
			Bounds clickBounds = new Bounds(center, new Vector3(13.0f*menuScaleAmount, 0.7f*menuScaleAmount, 1.0f));
			
			if (clickBounds.Contains(clickVPPosition))
			{
				// The first click on an item selects it. A second click on the same item activates
				// it.
				if (i != ActiveMenuOption)
				{
					ActiveMenuOption = i;
				}
				else
				{
					ActivateMenuSelection();
				}
				
				break;
			}
		}
	}
	
	private void UpdateAspectRatioMenuOffset()
	{
		MenuTitleLocation.x = Screen.width / 2.0f;
		// MenuTitleLocation.x is set to half the screen width with no adjustment for the label's
		// width.
		MenuTitleLocation.y = Screen.height - MenuTitleLocation.height;
		
		MenuTextLocation.x = Screen.width - MenuTextLocation.width;
		MenuTextLocation.y = MenuTextLocation.height;
		
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		float aspectRatio = screenWidth / screenHeight;
		float minRatio = 1.25f;
		float maxRatio = 1.8055555f;
		
		// Aspect ratios from 1.25 to about 1.806 map to 0–1. The x offset goes from -1.5 at 5:4 or
		// narrower to 0 at the widest.
		float lerpAmount = ((aspectRatio - minRatio) / (maxRatio - minRatio));
		lerpAmount = Mathf.Clamp(lerpAmount, 0.0f, 1.0f);
		
		MenuDisplayOffset.x = -1.5f * (1 - lerpAmount);
	}
}
