/*
 * Persistent singleton around Unity input. It exposes movement axes, menu buttons and an aiming
 * vector that sums the shoot axes, scaled by mouse sensitivity, and is kept within unit length.
 * Instance finds an object named InputManager or instantiates one from Resources; Start destroys
 * duplicates and keeps the survivor across scene loads. Each frame Update reads the scroll axis,
 * raises OnScreenClicked when the left button is released, opens the pause menu on Quit, and locks
 * the cursor only while no menu is active. Pausing the app or losing focus also opens the pause
 * menu.
 */
using UnityEngine;
public class InputManager : MonoBehaviour
{
	public bool PlayerUsingController;
	
	public bool MenuEnabled = true;
	
	public bool WantCursor = true;
	
	public float VerticalScroll
	{
		get; private set;
	}
	
	// Acounts for mouse movements
	private Vector2 mousePos = Vector2.zero;
	
	#region Keyboard
	// Horizontal Movement
	public float HorizontalMovement { get { return Input.GetAxis("Horizontal"); } }
	// Vertical Movement
	public float VerticalMovement { get { return Input.GetAxis("Vertical"); } }
	// Horizontal Shoot
	public float HorizontalShoot
	{
		get
		{
			// Holding StopShoot zeroes the horizontal aim; the value always comes from the
			// accumulated vector, even with a controller.
			if(Input.GetButton("StopShoot"))
				return 0;
			
			return mousePos.x;
		}
	}
	// Vertical Shoot
	public float VerticalShoot
	{
		get
		{
			// With a controller the raw axis is returned, and StopShoot is not checked.
			if(PlayerUsingController)
				return Input.GetAxis("ShootVertical");
			
			if(Input.GetButton("StopShoot"))
				return 0;
			
			// computer input already has the mouse sensitivity thing applied
			return mousePos.y;
		}
	}
	#endregion
	
	#region Buttons
	public bool MenuUp { get { return Input.GetButtonDown("MenuUp"); } }
	public bool MenuDown { get { return Input.GetButtonDown("MenuDown"); } }
	public bool MenuEnter { get { return Input.GetButtonDown("MenuEnter"); } }
	public bool AddDimension { get { return false; } }
	#endregion
	
	public bool MouseDown { get { return Input.GetMouseButton(0); } }
	public Vector3 AimingVector { get { return mousePos; } }
	
	public event ScreenClickHandler OnScreenClicked;
	public delegate void ScreenClickHandler(Vector2 tapPosition);
	public event InputChangedHandler PlayerChangedInputMethod;
	public delegate void InputChangedHandler (bool nowUsingController);
	
	void Awake()
	{
		// Gives the object the name that Instance looks up with GameObject.Find.
		name = "InputManager";
		PlayerUsingController = false;
	}
	
	private static void DebugControllerChanged(bool usingController)
	{
		Debug.Log("Input method changed: Now " + (usingController == true ? "using" : "not using") + " controller.");
	}

	
	private void InputMethodChanged(bool usingController)
	{
		// The event fires only when the input method actually switches.
		if (PlayerUsingController == usingController)
			return;
		
		PlayerUsingController = usingController;
		
		if (PlayerChangedInputMethod != null)
			PlayerChangedInputMethod(usingController);
	}
	static InputManager instance = null;
	
	public static InputManager Instance
	{
		get
		{
			if(instance == null)
			{
				// A scene object named InputManager is used first; the Resources prefab is
				// instantiated only if none exists.
				GameObject manager = GameObject.Find("InputManager");
				if(manager == null)
				{
					GameObject newManager = Instantiate(Resources.Load("Managers/InputManager")) as GameObject;
					instance = newManager.GetComponent<InputManager> ();
				}
				else
				{
					instance = manager.GetComponent<InputManager>();
				}
			}

			return instance;
		}
	}
	
	void Start()
	{
		// The first registered instance wins, and any later copy destroys its own GameObject.
		if (instance != null && instance != this)
		{
			Destroy (this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}
		
		VerticalScroll = 0;
		
		DontDestroyOnLoad(gameObject);
	}
	
	void Update()
	{
		Vector3 cursor = Input.mousePosition;
		
		VerticalScroll = Input.GetAxis("MenuScroll");

		if (Input.GetMouseButtonUp(0))
			if (OnScreenClicked != null)
				OnScreenClicked(new Vector2(cursor.x, cursor.y));
		
		// Only want to fiddle with the aiming vector if the menus are turned off.
		if (!MenuManager.Instance.MenusActive)
		{
			Vector2 movement =
				new Vector2(Input.GetAxis("ShootHorizontal"), Input.GetAxis("ShootVertical"));
		
			// With sensitivity 0.1 and axes (1, 0), the aim moves 0.1 along x each frame.
			movement *= PlayerDataManager.Instance.playerSettings.MouseSensitivityFloat;
			
			mousePos += movement;
			
			// Keeps the aim within the unit circle: (0.9, 0.6) has a length of about 1.08 and
			// becomes about (0.83, 0.55).
			if(mousePos.magnitude > 1)
				mousePos = mousePos.normalized;
		}

		if(Input.GetButtonDown ("Quit") && MenuEnabled && !MenuManager.Instance.MenusActive)
			Instantiate(Resources.Load("Menu/PauseMenu"));

		// The cursor is freed while a menu is open and locked otherwise.
		if(MenuManager.Instance.MenusActive)
			Screen.lockCursor = false;
		else
			Screen.lockCursor = true;
	}
	

	void OnApplicationFocus(bool hasFocus)
	{
		if(!hasFocus && !MenuManager.Instance.MenusActive)
			Instantiate(Resources.Load("Menu/PauseMenu"));
	}
	
	void OnApplicationPause(bool paused)
	{
		if(paused && !MenuManager.Instance.MenusActive)
			Instantiate(Resources.Load("Menu/PauseMenu"));
	}
	
	void OnLevelWasLoaded()
	{
		// Each level load resets the aim and drops every click subscriber, so handlers from the
		// previous scene are not called.
		mousePos = Vector2.zero;
		OnScreenClicked = null;
	}
}
