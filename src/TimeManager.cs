/*
 * Singleton that owns the game timescale: setting Timescale also sets Unity's Time.timeScale, and
 * MenuManager events subscribed in Start pause it to 0 when the first menu opens and restore it to
 * 1 when the last one closes. It also offers frame deltas multiplied by its stored timescale.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
	
	// This is for debugging
	public float DebugTimeScale = 1.0f;
	
	private float timeScale_ = 1.0f;
	
	public float GamelogicDT
	{
		get
		{
			// Game logic gets a zero delta while any menu is active, whatever the timescale.
			if(MenuManager.Instance.MenusActive)
				return 0.0f;

			return Time.deltaTime * Timescale;
		}
	}

	public float Timescale
	{
		get
		{
			return timeScale_;
		}

		set
		{
			timeScale_ = value;
			Time.timeScale = value;
		}
	}

	public float DeltaTime
	{
		get
		{
			return Time.deltaTime * timeScale_;
		}
	}
	
	public float ActualDeltaTime
	{
		get
		{
			// A fixed 1/60 s, whatever the real frame rate.
			return 1.0f/60.0f;
		}
	}
	
	public bool GamePaused
	{
		get
		{
			// True only when the stored timescale is exactly zero, as set by FirstMenuOpened.
			return timeScale_ == 0.0f;
		}
	}
	
	private static TimeManager instance = null;
	public static TimeManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject timeManager = GameObject.Find("TimeManager");

				if(timeManager == null)
				{
					GameObject newTimeManagerObj = Instantiate(Resources.Load ("Managers/TimeManager")) as GameObject;
					instance = newTimeManagerObj.GetComponent<TimeManager>();
				}
				else
				{
					instance = timeManager.GetComponent<TimeManager>();
				}

			}
			
			return instance;
		}

	}

	void Start()
	{
		// A second TimeManager destroys itself, so only the first one keeps the menu subscriptions
		// below.
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		MenuManager.Instance.OnFirstMenuOpened += FirstMenuOpened;
		MenuManager.Instance.OnLastMenuClosed += LastMenuClosed;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void FirstMenuOpened ()
	{
		Timescale = 0.0f;
	}

	void LastMenuClosed ()
	{
		Timescale = 1.0f;
	}
}
