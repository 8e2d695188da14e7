/*
 * Singleton that owns the split-screen worlds: it loads world prefab definitions from XML, gathers
 * or creates GameFieldManagerBehavior worlds with one camera each, and lays those cameras out for
 * 1, 2 or 4 screens with eased viewport tweens. Each frame it copies the main player's local
 * transform to the players in other worlds and sets the global timescale and camera zoom from how
 * near enemies are. Worlds report game over through OnWorldGameOver, counted in deadWorlds; while
 * lives remain Update revives them, and once all are dead EndGame fades the audio, collapses the
 * cameras and loads scene 3. Start must load the XML before any world is created, because
 * CreateWorld reads WorldBaseObjects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
	private static ScreenManager instance = null;
	
	/// <summary>
	/// Kept parallel to Cameras: the camera at index i belongs to the world at index i.
	/// </summary>
	public GameFieldManagerBehavior[] GameFields;
	public int WorldCount { get { return GameFields.Length; } }
	/// <summary>
	/// SetCameraSizes handles only 1, 2 and 4, and OpenGameField doubles this value.
	/// </summary>
	public int NumberOfDimensionsActive = 1; 
	
	public TextAsset WorldDefinitions;
	
	private Camera[] Cameras;
	
	private PlayerBehavior MainPlayer;
	
	/// <summary>
	/// Keyed by each World element's name, filled by LoadXMLWorldDefs.
	/// </summary>
	private IDictionary<string, WorldInfo> WorldBaseObjects;
	
	/// <summary>
	/// This is the amount of time between the player getting a game over, and the level actually restarting.
	/// The time is used to restart the level and also fade out the music.
	/// </summary>
	public float WaitTimeBeforeGameReset = 2.0f;
	/// <summary>
	/// Counts OnWorldGameOver events that Update has not yet revived.
	/// </summary>
	private int deadWorlds = 0;
	public int DeadWorlds { get { return deadWorlds; } }
	public int AliveWorlds { get { return WorldCount - DeadWorlds; } }



	/// <summary>
	/// Looks for a scene object named "ScreenManager" and, if there is none, instantiates the
	/// Managers/ScreenManager prefab from Resources.
	/// </summary>
	public static ScreenManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject screenManager = GameObject.Find("ScreenManager");

				if (screenManager == null)
				{
					GameObject newScreenManager = Instantiate(Resources.Load ("Managers/ScreenManager")) as GameObject;
					instance = newScreenManager.GetComponent<ScreenManager> ();
				}
				else
				{
					instance = screenManager.GetComponent<ScreenManager>();
				}		

				
			}
			
			return instance;
		}

	}
	
	/// <summary>
	/// Awake only destroys this object when another instance is already assigned; assignment
	/// happens in Start or in the Instance getter.
	/// </summary>
	private void Awake()
	{
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
	}

	// Use this for initialization
	void Start()
	{
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		PlayerDataManager.Instance.StartAutoDifficultyIncrement();
		
		// Must run before IncreaseGameFields below, since CreateWorld looks up WorldBaseObjects.
		LoadXMLWorldDefs();
		
		// With nothing assigned in the inspector, worlds tagged WorldRoot are used; if there are
		// none, a single world is created.
		if(GameFields.Length == 0)
		{
			// Find preassigned ones
			GameObject[] tempFields = GameObject.FindGameObjectsWithTag("WorldRoot");
			
			if(tempFields.Length != 0)
			{
				Debug.LogWarning("There were game fields found.");
				GameFields = new GameFieldManagerBehavior[tempFields.Length];
				
				for(int i = 0; i < tempFields.Length; i++)
				{
					GameFields[i] = tempFields[i].GetComponent<GameFieldManagerBehavior>();
					
					if(!GameFields[i])
					{
						Debug.LogError("Game object with WorldRoot tag didn't have a GameFieldManagerBehavior. Bad things are gonna happen probably!");
					}
				}
			}
			else
			{
				// GameFields is empty here, so the copy loop in IncreaseGameFields runs zero times
				// and never reads the still-null Cameras.
				IncreaseGameFields(1);
			}
			
		}
		
		if(GameFields.Length != 0)
		{
			// Cameras is rebuilt from the first child camera of each world, counting inactive
			// ones.
			Cameras = new Camera[GameFields.Length];
			
			for(int i = 0; i < GameFields.Length; i++)
			{
				// Fields that CreateWorld did not make (preassigned or found by tag) are not yet
				// subscribed; leaving first keeps a created field to one subscription.
				GameFields[i].OnWorldGameOver -= WorldGameOver;
				GameFields[i].OnWorldGameOver += WorldGameOver;

				Camera[] cameras = GameFields[i].GetComponentsInChildren<Camera>(true);
				
				if(cameras.Length == 0)
				{
					Debug.LogError("Game world didn't have a camera?");
				}
				else
				{
					Cameras[i] = cameras[0];
				}
			}
			
		}

		// Indexes Cameras by NumberOfDimensionsActive, so at least that many worlds must exist by
		// now.
		SetCameraSizes();
	}
	
	// Update is called once per frame
	void Update()
	{
		
		SyncPlayerPositions();
		DoTimescale();
		
		
		// While lives remain, each world flagged WorldGameOver is revived and uncounted, repeating
		// until deadWorlds reaches zero.
		while(deadWorlds > 0 && PlayerDataManager.Instance.PlayerLivesLeft > 0)
		{
			for(int i = 0; i < GameFields.Length; i++)
			{
				if(GameFields[i].WorldGameOver)
				{
					GameFields[i].UnGameOver();
					deadWorlds--;
				}
			}
		}
	}

	/// <summary>
	/// Proximity logic runs only with more than one world; with one world timeScale stays 1.0. The
	/// lowest result across worlds is applied when slow motion is on and no menu is active.
	/// </summary>
	private void DoTimescale()
	{
		float timeScale = 1.0f;
		bool slowmo = PlayerDataManager.Instance.playerHandicaps.SlowMotion;
		bool zoom = PlayerDataManager.Instance.playerHandicaps.Zoom;

		// Lower the timescale before an enemy thats close enough nears the player. 
		if(GameFields.Length > 1)
		{
			// Find closest enemy to the player in any world
			
			foreach(GameFieldManagerBehavior GF in GameFields)
			{
				// Counts which of slow motion and zoom apply to this world; at zero the enemy
				// search is skipped.
				int handicapsRunning = 2;

				if(!slowmo || GF.Player == null)
				{
					handicapsRunning--;

					if(!MenuManager.Instance.MenusActive)
						TimeManager.Instance.Timescale = 1.0f;
				}

				if(!zoom || GF.Player == null)
				{
					// With zoom off, or no player, the camera returns to its resting blend of
					// 0.25.
					GF.FieldCamera.GetComponent<StayBetweenObjects>().t = 0.25f;
					handicapsRunning--;
				}

				if (handicapsRunning == 0)
					continue;

				Transform player = GF.Player.transform;
				GameObject closestEnemy = null;
				Vector3 playerPos = player.position;
				
				float minDistance = float.MaxValue;
				
				foreach(GameObject enemy in GF.EnemyCreator.EnemiesInWorld)
				{
					if(enemy == null)
						continue;
					
					float distance = Vector3.Distance(playerPos, enemy.transform.position);
					
					if(distance < minDistance)
					{
						minDistance = distance;
						closestEnemy = enemy;
					}
				}
				
				if(closestEnemy == null)
					continue;
				
				
				// Start lowering timescale from 2.5 down to 1.0 
				
				// down from 1.0 to 0.1
				float timeScaleAlpha = 0.0f;
				
				// Maps distance 2.5 to alpha 0 and 1.0 or less to alpha 1; for example 1.75 gives
				// (0.75 / 1.5) = 0.5, then 1 - 0.5 = 0.5. Beyond 2.5 it stays 0.
				if(minDistance < 2.5f)
				{
					// 1.0 -> 0.0
					timeScaleAlpha = (minDistance - 1.0f) / 1.5f;
					// 0.0 -> 1.0
					timeScaleAlpha = 1.0f - timeScaleAlpha;
					
					timeScaleAlpha = Mathf.Clamp(timeScaleAlpha, 0.0f, 1.0f);
				}
				
				// player movement
				float playerTimeScaleAlpha = 0.0f;
				
				// Predicts where the player will be one second ahead from its velocity. Distance
				// from there to the enemy's collider bounds is clamped to 0..1 and inverted, so
				// only predictions within 1 unit add weight.
				Vector3 playerDestination = playerPos + player.rigidbody.velocity;
				
				Vector3 enemyPos = closestEnemy.collider.ClosestPointOnBounds(playerDestination);
				
				playerTimeScaleAlpha = Mathf.Clamp(Vector3.Distance(enemyPos, playerDestination), 0.0f, 1.0f);
				
				playerTimeScaleAlpha /= 1.0f;
				
				
				playerTimeScaleAlpha = 1.0f - playerTimeScaleAlpha;
				
				// Example: distance alpha 0.5 and predicted alpha 1 give 0.375 + 0.5 = 0.875, so
				// zoom t = 0.6875 and the timescale becomes Lerp(1, 0.1, 0.875) = 0.2125.
				float combinedAlpha = timeScaleAlpha * 0.75f + playerTimeScaleAlpha * 0.5f;
				combinedAlpha = Mathf.Clamp(combinedAlpha, 0.0f, 1.0f);
				
				if (zoom)
					GF.FieldCamera.GetComponent<StayBetweenObjects>().t = Mathf.Lerp(0.25f, 0.75f, combinedAlpha);

				float combinedResult = Mathf.Lerp(1.0f, 0.1f, combinedAlpha);
				
				// Keeps the slowest timescale found across all worlds.
				if(combinedResult < timeScale)
				{
					timeScale = combinedResult;
				}
				
			}
		}

		if (slowmo && !MenuManager.Instance.MenusActive)
			TimeManager.Instance.Timescale = timeScale;

	}


	/// <summary>
	/// Returns how far along the segment the point's projection lies, clamped to 0..1; points
	/// behind the start return 1.0. Example: segment (0,0,0) to (10,0,0) and point (4,3,0) give
	/// 0.4.
	/// </summary>
	private float TOfPointFromLine(Vector3 LineStart, Vector3 LineEnd, Vector3 Point)
	{
		Vector3 LineVector = LineEnd - LineStart;
		Vector3 PointVector = Point - LineStart;

		if(Vector3.Dot(LineVector, PointVector) < 0)
		{
			return 1.0f;
		}

		Vector3 projection = Vector3.Project(PointVector, LineVector);

		projection += LineStart;

		float distanceToLine = Vector3.Distance(LineStart, projection);
		float lineLength = Vector3.Distance(LineStart, LineEnd);

		return Mathf.Clamp(distanceToLine / lineLength, 0.0f, 1.0f);
	}

	/// <summary>
	/// Opens the new game field.
	/// </summary>
	public void OpenGameField()
	{
		// Doubles the screen count from 1 to 2 to 4, creating the new worlds before the count
		// changes so SetCameraSizes finds a camera for each slot.
		if(NumberOfDimensionsActive == 4)
		{
			Debug.LogError("Can't open more than 4 screens.");
		}
		else
		{
			IncreaseGameFields(NumberOfDimensionsActive * 2);
			NumberOfDimensionsActive *= 2;
			SetCameraSizes();
		}
	}




	/// <summary>
	/// Each call halves the gap between current and persistent difficulty; for example, current 10
	/// and persistent 4 become 7. It then grows both arrays, keeping the existing entries.
	/// </summary>
	private void IncreaseGameFields(int newSize)
	{
		if(GameFields.Length > newSize)
		{
			Debug.LogError("Cannot 'Increase' Game Fields to a lower value.");
			return;
		}

		float tempDiff = PlayerDataManager.Instance.CurrentDifficulty - PlayerDataManager.Instance.PersistantDifficulty;
		
		tempDiff /= 2;
		
		PlayerDataManager.Instance.CurrentDifficulty = tempDiff + PlayerDataManager.Instance.PersistantDifficulty;
		



		GameFieldManagerBehavior[] tempGameFields = new GameFieldManagerBehavior[newSize];
		Camera[] tempCameras = new Camera[newSize];
		
		for(int i = 0; i < GameFields.Length; i++)
		{
			tempGameFields[i] = GameFields[i];
			tempCameras[i] = Cameras[i];
		}
		
		for(int i = GameFields.Length; i < newSize; i++)
		{
			// Each new world sits 100 units further along x, so index 3 is placed at (300, 0, 0).
			GameObject world = CreateWorld(new Vector3(100 * i, 0, 0), i);
			tempGameFields[i] = world.GetComponent<GameFieldManagerBehavior>();
			tempCameras[i] = world.GetComponentInChildren<Camera>();
		}

		GameFields = tempGameFields;
		Cameras = tempCameras;
		
		
	}

	/// <summary>
	/// With no name given, the last definition whose ForcedAppearances lists worldNumber wins;
	/// otherwise a random key is chosen, since the int overload of Random.Range excludes its
	/// maximum. The OnWorldGameOver subscription made here is why Start unsubscribes before
	/// subscribing.
	/// </summary>
	private GameObject CreateWorld(Vector3 Position, int worldNumber, string WorldName = "")
	{
		if(WorldName == string.Empty)
		{
			foreach(var world in WorldBaseObjects)
			{
				if(world.Value.ForcedAppearances.Contains(worldNumber))
				{
					WorldName = world.Key;
				}
			}

			if(WorldName == string.Empty)
			{

				List<string> worldKeys = WorldBaseObjects.Keys.ToList();

				WorldName = worldKeys[Random.Range(0, worldKeys.Count)];
			}
		}

		GameObject world1 = Instantiate(WorldBaseObjects[WorldName].worldBase, Position, Quaternion.identity) as GameObject;

		world1.GetComponent<GameFieldManagerBehavior>().OnWorldGameOver += WorldGameOver;

		return world1;
	}
	
	/// <summary>
	/// Each camera is snapped to a starting rect and then tweened to its slot. With two screens the
	/// second starts at zero width on the right edge and slides in; with four, the lower two start
	/// at zero height. Any other count only logs an error.
	/// </summary>
	private void SetCameraSizes()
	{
		switch(NumberOfDimensionsActive)
		{
		case 1:
			Cameras[0].rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			
			StartCoroutine(TweenCamera(Cameras[0], new Rect (0,0,1,1)));
			break;
		case 2:
			Cameras[0].rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			Cameras[1].rect = new Rect(1.0f, 0.0f, 0.0f, 1.0f);
			
			StartCoroutine(TweenCamera(Cameras[0], new Rect (0.0f, 0.0f, 0.5f, 1.0f)));
			StartCoroutine(TweenCamera(Cameras[1], new Rect (0.5f, 0.0f, 0.5f, 1.0f)));
			break;
		case 4:
			Cameras[0].rect = new Rect(0.0f, 0.0f, 0.5f, 1.0f);
			Cameras[1].rect = new Rect(0.5f, 0.0f, 0.5f, 1.0f);
			Cameras[2].rect = new Rect(0.0f, 0.0f, 0.5f, 0.0f);
			Cameras[3].rect = new Rect(0.5f, 0.0f, 0.5f, 0.0f);
			
			StartCoroutine(TweenCamera(Cameras[0], new Rect (0.0f, 0.5f, 0.5f, 0.5f)));
			StartCoroutine(TweenCamera(Cameras[1], new Rect (0.5f, 0.5f, 0.5f, 0.5f)));
			StartCoroutine(TweenCamera(Cameras[2], new Rect (0.0f, 0.0f, 0.5f, 0.5f)));
			StartCoroutine(TweenCamera(Cameras[3], new Rect (0.5f, 0.0f, 0.5f, 0.5f)));
			break;
		default:
			Debug.LogError("Requires multiple of 2 cameras.");
			break;
		}
	}
	
	/// <summary>
	/// Each rect field moves 10% of the way to its target per frame at tVal 0.9, so x going from
	/// 1.0 to 0.5 reads 0.95, then 0.905. A field within 0.001 is snapped and its bit is set in
	/// finished, and the loop ends once all four bits (0x0F) are set.
	/// </summary>
	private IEnumerator TweenCamera(Camera c, Rect end, float tVal = 0.9f)
	{
		int finished = 0;
		
		while(finished != 0x0F)
		{
			Rect tempRect = c.rect;
			
			if((finished & 0x01) == 0)
			{
				tempRect.x = tVal * tempRect.x + (1 - tVal) * end.x;
				
				if(Mathf.Abs(end.x - tempRect.x) < 0.001f)
				{
					tempRect.x = end.x;
					finished |= 0x01;
				}
			}
			
			if((finished & 0x02) == 0)
			{
				tempRect.y = tVal * tempRect.y + (1 - tVal) * end.y;
				
				if(Mathf.Abs(end.y - tempRect.y) < 0.001f)
				{
					tempRect.y = end.y;
					finished |= 0x02;
				}
			}
			
			if((finished & 0x04) == 0)
			{
				tempRect.width = tVal * tempRect.width + (1 - tVal) * end.width;
				
				if(Mathf.Abs(end.width - tempRect.width) < 0.001f)
				{
					tempRect.width = end.width;
					finished |= 0x04;
				}
			}
			
			if((finished & 0x08) == 0)
			{
				tempRect.height = tVal * tempRect.height + (1 - tVal) * end.height;
				
				if(Mathf.Abs(end.height - tempRect.height) < 0.001f)
				{
					tempRect.height = end.height;
					finished |= 0x08;
				}
			}
			
			c.rect = tempRect;
			yield return null;
		}
		
		c.rect = end;
		yield return null;
	}
	
	/// <summary>
	/// Same easing applied to the field of view; snapping within 0.001 makes the inequality fail,
	/// which ends the loop.
	/// </summary>
	private IEnumerator TweenCameraFOV(Camera c, float newFOV, float tVal = 0.9f)
	{
		
		while(c.fov != newFOV)
		{
			c.fov = tVal * c.fov + (1 - tVal) * newFOV;
			
			if(Mathf.Abs(c.fov - newFOV) < 0.001f)
			{
				c.fov = newFOV;
			}
			yield return null;
		}
		
		c.fov = newFOV;
		yield return null;
	}
	
	
	/// <summary>
	/// Takes the first world that has a player as MainPlayer and copies its local position and
	/// rotation to the other worlds' players, so each keeps its placement relative to its own
	/// parent.
	/// </summary>
	private void SyncPlayerPositions()
	{
		if(MainPlayer == null)
		{
			// find a main player if there isnt one
			for(int i = 0; i < GameFields.Length; i++)
			{
				if(GameFields[i].Player != null)
				{
					MainPlayer = GameFields[i].Player.GetComponent<PlayerBehavior>();
					break;
				}
			}
			
			// still no!?
			if(MainPlayer == null)
			{
				return;
			}
		}
		
		// OK here we go
		Transform mpTransform = MainPlayer.transform;
		for(int i = 0; i < GameFields.Length; i++)
		{
			// Dont need to adjust the player we're using to do this
			if(GameFields[i].Player == MainPlayer)
				continue;
			
			// theres no player?!?!?! :OOOOo
			if(GameFields[i].Player == null)
				continue;
			
			Transform t = GameFields[i].Player.transform;
			t.localPosition = mpTransform.localPosition;
			t.localRotation = mpTransform.localRotation;
		}
	}
	
	/// <summary>
	/// Expects a WorldDefinitions root holding World elements, whose children are name, prefab and
	/// forceappear, matched in any case. currentNode and filePath carry over between World
	/// elements, so a World without a prefab reuses the previous path, starting from
	/// Worlds/DefaultWorld. A repeated name makes Dictionary.Add throw.
	/// </summary>
	private void LoadXMLWorldDefs()
	{
		WorldBaseObjects = new Dictionary<string, WorldInfo> ();

		System.IO.StringReader stringReader = new System.IO.StringReader(WorldDefinitions.text);
		
		XmlReaderSettings settings = new XmlReaderSettings();
		      settings.IgnoreComments = true;
		      settings.IgnoreWhitespace = true;
		
		 using (XmlReader reader = XmlReader.Create(stringReader, settings))
		 {
			reader.Read();
			reader.ReadStartElement("WorldDefinitions");

			string currentNode = string.Empty;
			string filePath = "Worlds/DefaultWorld";
			

			while(reader.IsStartElement() && reader.Name == "World")
			{
				reader.ReadStartElement("World");

				WorldInfo wi = new WorldInfo ();

				while(reader.IsStartElement())
				{
					string name = reader.Name.ToLower();
					switch(name)
					{
						case "name":
							currentNode = reader.ReadElementContentAsString();
							break;
						case "prefab":
							filePath = reader.ReadElementContentAsString();
							break;
						case "forceappear":
							wi.ForcedAppearances.Add(reader.ReadElementContentAsInt());
							break;
						default:
							// Reading the content also moves the reader past the unknown element,
							// so the inner loop can go on.
							Debug.LogWarning("Attempt to set non-existant attribute '" + name + "' to value '" + reader.ReadElementContentAsString() + "'");
							break;
					}
				}
				
				reader.ReadEndElement();

				wi.worldBase = Resources.Load(filePath) as GameObject;
				WorldBaseObjects.Add(currentNode, wi);
			}

			reader.ReadEndElement();

		 }

	}
	
	/// <summary>
	/// EndGame starts only when the count equals the number of worlds.
	/// </summary>
	private void WorldGameOver()
	{
		deadWorlds++;
		
		if(deadWorlds == GameFields.Length)
		{
			StartCoroutine(EndGame());
		}
	}
	
	
	/// <summary>
	/// Lowers the listener volume linearly to near zero over WaitTimeBeforeGameReset in TimeManager
	/// time; with 2 s, the volume is 0.5 after 1 s.
	/// </summary>
	private IEnumerator FadeOutAudio()
	{
		
		float totalFadeTime = WaitTimeBeforeGameReset;
		float fadeTime = totalFadeTime;
		
		while(fadeTime > 0)
		{
			AudioListener.volume = fadeTime / totalFadeTime;
			fadeTime -= TimeManager.Instance.DeltaTime;
			
			
			yield return null;
		}
	}
	
	
	/// <summary>
	/// While an upgrade is pending the end is deferred, and it is cancelled if that upgrade leaves
	/// lives left above zero.
	/// </summary>
	private IEnumerator EndGame()
	{
		// Check for upgrades pending
		InGameScoreUpdater updater = GameObject.FindGameObjectWithTag("ScoreUpdater").GetComponent<InGameScoreUpdater>();

		if(updater.UpgradePending)
		{
			Debug.Log("Upgrade pending! Waiting for upgrade to be given.");
			// If the updater is destroyed while waiting, the game-over sequence continues.
			while(updater != null && updater.UpgradePending)
			{
				yield return null;
			}

			//Upgrade was given and lives left is > 0.
			if(updater != null && PlayerDataManager.Instance.PlayerLivesLeft > 0)
			{
				Debug.Log("No longer in complete game over.");
				yield break;
			}
		}

		InputManager.Instance.MenuEnabled = false;
		PlayerDataManager.Instance.StopAutoDifficultyIncrement();

		// Start FadeOut
		StartCoroutine(FadeOutAudio());
		
		// WaitForSeconds runs on Unity's scaled time.
		yield return new WaitForSeconds(WaitTimeBeforeGameReset);
		
		// Each viewport collapses to zero height around its vertical centre while the field of
		// view narrows to 1, using the faster easing of 0.75.
		foreach(Camera c in Cameras)
		{
			Rect endRect = c.rect;
			endRect.y += endRect.height * 0.5f;
			endRect.height = 0;
			
			StartCoroutine(TweenCamera(c, endRect, 0.75f));
			StartCoroutine(TweenCameraFOV(c, 1.0f, 0.75f));
		}
		
		
		yield return new WaitForSeconds(2.0f);
		
		InputManager.Instance.MenuEnabled = true;
		// The fade above leaves the listener silent; the next scene's music plays at full volume.
		AudioListener.volume = 1.0f;
		Application.LoadLevel(3);
	}

	/// <summary>
	/// Counts only worlds that are not game over: with worlds [alive, dead, alive], which = 1
	/// returns index 2. Running out of worlds logs an error and returns null.
	/// </summary>
	public GameFieldManagerBehavior GetAliveWorld(int which)
	{
		int startNum = which;

		for(int i = 0; i < GameFields.Length; i++)
		{
			if(!GameFields[i].WorldGameOver)
			{
				if(which == 0)
				{
					return GameFields[i];
				}
				else
				{
					which--;
				}
			}
		}

		Debug.LogError("Couldn't get alive world number " + startNum + ".");
		return null;
	}

	private int GetWorldIndex(GameFieldManagerBehavior which)
	{
		for(int i = 0; i < GameFields.Length; i++)
		{
			if(which == GameFields[i])
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Offsets come from a fixed 2x2 grid; from world 0 to world 3 gives (12, -12, 0). A world not
	/// found in GameFields, or an index of 4 or more, throws IndexOutOfRangeException.
	/// </summary>
	public Vector3 GetRelativeWorldPosition(GameFieldManagerBehavior from, GameFieldManagerBehavior to)
	{
		int fromNum = GetWorldIndex(from);
		int toNum = GetWorldIndex(to);
		
		// Worlds 1 - 4
		Vector3[] relativeWorldPositions =
		{
			new Vector3(-6, 6, 0),
			new Vector3( 6, 6, 0),
			new Vector3(-6,-6, 0),
			new Vector3( 6,-6, 0)
		};

		return relativeWorldPositions[toNum] - relativeWorldPositions[fromNum];
	}
	
	/// <summary>
	/// worldBase is the prefab loaded from the prefab path; ForcedAppearances holds the world
	/// indices at which CreateWorld must choose this definition.
	/// </summary>
	private class WorldInfo
	{
		public GameObject worldBase;
		public List<int> ForcedAppearances;
		
		public WorldInfo()
		{
			ForcedAppearances = new List<int>();
		}
	}
	
}
