using System;
using UnityEngine;

/// <summary>
/// This class is responsible for managing the logic of an individual game field. This includes control of spawning,
/// camera movement, and what happens when the player dies inside the field, among other things.
/// </summary>
public class GameFieldManagerBehavior : MonoBehaviour
{
	// Difficulty constants
	public const float MaxDifficulty = 100.0F;
	public const float MinDifficulty = 1.0F;
	public const float MaxDifficultyDecrease = 10.0F;

	// Public references serialized in
	public PlayerBehavior Player;
	public Camera FieldCamera;
	public PlayerDeathWatcher PlayerWatcher;
	public EnemySpawner EnemyCreator;
	
	private static GameObject GameOverObject;		// A static reference to the game over object to load from Resources
	private GameObject myGameOverObject;		// A non-static reference to the game over object created by Instantiate

	// Events
	public event Action OnWorldGameOver;		// GameOver event to propagate all responding functions on the event when needed
	public event Action OnWorldUnGameOver;		// UnGameOver event to propagate all responding functions on the event when needed

	/// <summary>
	/// An accessor for the global world difficulty, taken from the player data.
	/// </summary>
	public static float WorldDifficulty
	{
		get
		{
			if (ScreenManager.Instance.DeadWorlds != ScreenManager.Instance.WorldCount)
			{
				return PlayerDataManager.Instance.CurrentDifficulty;
			}
			return PlayerDataManager.Instance.CurrentDifficulty;
		}
	}
	
	/// <summary>
	/// An accessor for the world difficulty, normalized .
	/// </summary>
	public static float NormalizedWorldDifficulty
	{
		get
		{
			float dif = WorldDifficulty;
			dif = Mathf.Clamp(dif, MinDifficulty, MaxDifficulty);
			// MinDifficulty maps to 0 and MaxDifficulty to 1.
			float ret = (dif - MinDifficulty) / (MaxDifficulty - MinDifficulty);
			return ret;
		}
	}

	/// <summary>
	/// An accessor for the world game over state.
	/// </summary>
	public bool WorldGameOver
	{
		get;
		private set;
	}

	/// <summary>
	/// Start performs initialization on everything necessary. This includes referencing components of other scripts,
	/// setting up callbacks for events, and loading prefabs from Resources.
	/// </summary>
	void Start()
	{
		if (!Player)
		{
			Debug.LogWarning("Script::GameFieldManagerBehavior: Player GameObject wasn't set!");
			Player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehavior>();
		}
		if (!PlayerWatcher)
		{
			Debug.LogWarning("Script::GameFieldManagerBehavior: PlayerWatcher GameObject wasn't set! " +
				"Keeping track of respawns won't work.");
			PlayerWatcher = GameObject.FindGameObjectWithTag("PlayerWatcher").GetComponent<PlayerDeathWatcher>();
		}

		// Subscriptions are made in Start, after any missing references have been looked up by
		// tag. A missing tagged object throws here.
		PlayerWatcher.OnPlayerDeath += PlayerDeath;
		PlayerWatcher.OnPlayerGameObjectChanged += PlayerRespawn;
		PlayerWatcher.OnFailedRespawn += GameOver;

		// The prefab is cached in a static field, so every field after the first reuses the loaded
		// asset.
		if (GameOverObject == null)
		{
			GameOverObject = (GameObject) Resources.Load("GameOver");
		}
	}

	/// <summary>
	/// Will have the screen flash to white briefly and lower the current difficulty.
	/// </summary>
	void PlayerDeath()
	{
		// Create the death flash prefab and adjust the position to be centered in our camera/field
		GameObject temp = (GameObject) Instantiate(Resources.Load("PlayerDeathScreenFlash"));
		// The flash is parented to this field so it sits with this field's objects. z = -3 places
		// it in front of the field content at the camera's x and y.
		temp.transform.parent = transform;
		temp.transform.position = new Vector3(FieldCamera.transform.position.x,
			FieldCamera.transform.position.y, -3);

		// Each death keeps 75% of the difficulty but removes at most MaxDifficultyDecrease.
		// Example: 20 drops to 15, while 80 would drop by 20 and is capped to 70.
		float currentDifficulty = PlayerDataManager.Instance.CurrentDifficulty;
		float newDifficulty = currentDifficulty * 0.75f;
		// The cap only matters above 40, where a quarter of the difficulty exceeds 10.
		if (currentDifficulty - newDifficulty > MaxDifficultyDecrease)
		{
			newDifficulty = currentDifficulty - MaxDifficultyDecrease;
		}
		PlayerDataManager.Instance.CurrentDifficulty = newDifficulty;
		// The auto increment is reset after the drop so the lowered value does not start climbing
		// again straight away.
		PlayerDataManager.Instance.ResetAutoDifficultyIncrement();
	}

	/// <summary>
	/// This method will symbolize the game's end in the event that the player fails to respawn. The "GameOver"
	/// object will be displayed in the center of the field and the game over event is raised.
	/// </summary>
	void GameOver()
	{
		Debug.Log("Game over!");
        
        // Instantiate the basic "Game Over" text at a good position to display in the center of the screen
		myGameOverObject = (GameObject)Instantiate(GameOverObject);
        myGameOverObject.transform.parent = transform;
        // z = -8 puts the notice further forward than the death flash at -3.
        myGameOverObject.transform.position = new Vector3(FieldCamera.transform.position.x,
            FieldCamera.transform.position.y, -8);
		// The flag is set before the event is raised, so handlers see WorldGameOver as true.
		WorldGameOver = true;
		if (OnWorldGameOver != null)
		{
			OnWorldGameOver();
		}
	}
	
	/// <summary>
	/// This method will basically reverse the effects of the GameOver method by removing the "Game Over" text,
	/// letting the player spawn, and resetting important things.
	/// </summary>
	public void UnGameOver()
	{
		Debug.Log("Undoing Game Over");
		// The order reverses GameOver: the flag is cleared and the notice removed before listeners
		// run, and only then is the player respawned.
		WorldGameOver = false;
		Destroy(myGameOverObject);
		if (OnWorldUnGameOver != null)
		{
			OnWorldUnGameOver();
		}
		PlayerWatcher.RespawnPlayer();
	}

#region Event Responses
	/// <summary>
	/// This method will act as a callback for player respawns. It will update the Player reference to point to
	/// the current player, which has been moved to a different GameObject
	/// </summary>
	/// <param name="newPlayer">
	/// The new player object.
	/// </param>
	void PlayerRespawn(GameObject newPlayer)
	{
		// Set the new Player component to be the newPlayer's PlayerBehavior script to reference it.
		Player = newPlayer.GetComponent<PlayerBehavior>();
	}

	
	/// <summary>
	/// This static method will help locate the GameFieldManagerBehavior associated with the GameObject leaf, 
	/// assuming the given object is a descendant into a game field root.
	/// </summary>
	public static GameFieldManagerBehavior GetWorldRoot(GameObject leaf)
	{
		GameObject ret = leaf;
		// This walks up the parents until a "WorldRoot" tag is found. It returns null if it
		// reaches the scene root without finding one.
		while (ret.tag != "WorldRoot")
		{
			if (ret.transform.parent == null)
			{
				Debug.LogError("Script::GameFieldManagerBehavior: Couldn't find world root from Game Object '"
								+ leaf.name + "'.");
				return null;
			}
			else
			{
				ret = ret.transform.parent.gameObject;	
			}
		}
		
		GameFieldManagerBehavior retManagerBehavior = ret.GetComponent<GameFieldManagerBehavior>();
		if (!retManagerBehavior)
		{
			Debug.LogError("Script::GameFieldManagerBehavior: WorldRoot didn't have a GameFieldManagerBehavior!");
		}
		return retManagerBehavior;
	}
	
	/// <summary>
	/// This throws when GetWorldRoot returns null, because .gameObject is read without a check.
	/// </summary>
	public static GameObject GetWorldRootObject(GameObject leaf)
	{
		return GetWorldRoot(leaf).gameObject;
	}

	/// <summary>
	/// This static method will find every game object with a specific tag within the given World Root leaf.
	/// </summary>
	public static GameObject[] FindGameObjectsByTag(string tag, GameObject root)
	{
		// This searches the whole scene, then keeps only objects under root. IsChildOf is also
		// true for root itself.
		GameObject[] objects = GameObject.FindGameObjectsWithTag(tag);
		
		int numObjectsFound = 0;
		
		for (int i = 0; i < objects.Length; i++)
		{
			if (!(objects[i].transform.IsChildOf(root.transform)))
			{
				numObjectsFound++;
				// Rejected entries are nulled in place, and numObjectsFound counts the rejections,
				// not the matches.
				objects[i] = null;
			}
		}
		
		// The result array is sized to the number of kept objects. It has length zero when nothing
		// matches.
		GameObject[] ret = new GameObject[objects.Length - numObjectsFound];
		
		int multiplayer = 0;
		foreach (GameObject o in objects)
		{
			if (o != null)
			{
				ret[multiplayer++] = o;
			}
		}
		
		return ret;
	}

	public GameFieldManagerBehavior GetWorldRoot()
	{
		return GetWorldRoot(gameObject);
	}
	#endregion
}
