/*
 * Loads enemy types and waves from two XML text assets at Start, then runs one wave at a time as a
 * coroutine that plays the wave's queued events in order. Each event can spawn enemies through
 * SpawnEnemy or wait until a timer ends or enemies die. When a wave finishes, its event clears
 * waveSpawning, and the next Update picks a new wave that fits the world difficulty. Update also
 * spawns a "TeleportEnemy" on the player if the player stays still too long. Destroyed enemies are
 * pruned from a shared linked list that the wait events read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;


public class EnemySpawner : MonoBehaviour {

	#region Unity Editor Variables

	/// <summary>
	/// Never assigned here; spawned enemies come from each EnemyData's loaded prefab instead.
	/// </summary>
	private GameObject EnemyBase;
	public float Difficulty = 1;
	public bool CreateEnemies = false;
	public TextAsset EnemyTypes;
	public TextAsset Waves;
	/// <summary>
	/// Indexed by each enemy type's "sound" value, so every such value must be a valid index into
	/// this array.
	/// </summary>
	public AudioClip[] EnemySpawnedSound;
	public float MinSpawnDistance = 2.0f;
	public float MaxTimePlayerCanStayStill = 3.0f;

	#endregion
	#region Cached Assets

	List<EnemyData> enemyBaseObjects;
	Dictionary<string, EnemyData> enemyBaseObjectsName;
	Dictionary<string, WaveData> enemyWaves;
	/// <summary>
	/// Returns a new list each time, so callers can change it without affecting the spawner's own
	/// tracking list. Before Start it returns an empty list.
	/// </summary>
	public List<GameObject> EnemiesInWorld 
	{ 
		get 
		{ 
			if (allSpawnedEnemies == null)
			{
				return new List<GameObject>();
			}
			return new List<GameObject>(allSpawnedEnemies);
		}
	}
	/// <summary>
	/// Used by the random wave picker so that the same wave is not chosen twice in a row when there
	/// is another option.
	/// </summary>
	private WaveData lastWaveSpawned;

	#endregion
	#region Assorted Variables

	private bool waveSpawning = false;
	#region Inactivity Variables
	private float timeSinceLastPlayerMovement = 0.0f;
	#endregion
	/// <summary>
	/// Enemies from the current wave only; cleared when a wave starts. Entries become null once
	/// Unity destroys the object.
	/// </summary>
	List<GameObject> waveSpawnedEnemies;
	/// <summary>
	/// Spawned enemies, pruned of destroyed ones each Update. The WaitForAllDead event ends early
	/// when this list is empty.
	/// </summary>
	LinkedList<GameObject> allSpawnedEnemies;
	#endregion
	/// <summary>
	/// One enemy type read from an EnemyType element, holding its name, prefab path, score and
	/// spawn sound index.
	/// </summary>
	private class EnemyData
	{
		public EnemyData(){}

		/// <summary>
		/// Expects the reader on an EnemyType start element and leaves it just past the matching
		/// end element. Unknown child elements are logged and their content is consumed, so parsing
		/// continues with the next element.
		/// </summary>
		public EnemyData(XmlReader reader)
		{
			reader.ReadStartElement("EnemyType");
			
			while (reader.IsStartElement())
			{
				string attributeType = reader.Name.ToLower();
				switch (attributeType)
				{
				case "name":
					name = reader.ReadElementContentAsString();
					break;
				case "prefab":
					prefabLocation = reader.ReadElementContentAsString();
					break;
				case "score":
					// Read as int and cast to uint, so a negative value in the XML would wrap to a
					// very large number.
					scoreValue = (uint)reader.ReadElementContentAsInt();
					break;
				case "sound":
					spawnSound = (uint)reader.ReadElementContentAsInt();
					break;
				default:
					Debug.LogWarning("Attempt to set non-existant attribute '" + attributeType + "' to '" + reader.ReadElementContentAsString() + "'");
					break;
				}
			}

			reader.ReadEndElement();
			Init();
		}

		public EnemyData(string Name, string PrefabLocation)
		{
			name = Name;
			prefabLocation = PrefabLocation;
			Init();
		}

		/// <summary>
		/// Loads the prefab from Resources only if it is not already loaded. A bad path is logged,
		/// and Base stays null.
		/// </summary>
		public void Init()
		{
			if (Base)
			{
				return;
			}
			
			Base = Resources.Load(prefabLocation) as GameObject;
			if (Base == null)
			{
				Debug.LogError ("Could not load prefab '" + prefabLocation + "'");
			}
		}

		public string name;
		public string prefabLocation;
		public uint scoreValue = 0;
		public uint spawnSound = 0;
		public GameObject Base;
	}
	/// <summary>
	/// One wave read from a Wave element: its difficulty range, the difficulty it adds, and an
	/// ordered list of events that SpawnWave plays back.
	/// </summary>
	private class WaveData
	{
		/// <summary>
		/// The amount of difficulty this wave adds.
		/// </summary>
		public float Difficulty = 0;
		/// <summary>
		/// The minimum difficulty necessary to spawn this wave.
		/// </summary>
		public float MinDifficulty = 0;
		/// <summary>
		/// The maximum difficulty you can be at while spawning this wave.
		/// </summary>
		public float MaxDifficulty = 0;
		public delegate void WaveFinishedHandler();
		public event System.Action OnWaveFinished;
		List<WaveEvent> eventQueue;

		#region Helper Classes

		private abstract class WaveEvent
		{
			public abstract IEnumerator Activate(EnemySpawner spawner);
		}

		private class SpawnEvent : WaveEvent
		{
			private string enemyToSpawn;

			public SpawnEvent(string enemyName)
			{
				enemyToSpawn = enemyName;
			}

			public override IEnumerator Activate(EnemySpawner spawner)
			{
				spawner.SpawnEnemy(enemyToSpawn);

				yield return null;
			}
		}

		private class RandomSpawnEvent : WaveEvent
		{
			public RandomSpawnEvent()
			{
			}

			public override IEnumerator Activate (EnemySpawner spawner)
			{
				spawner.SpawnEnemy();

				yield return null;
			}
		}

		private class RepeatSpawnEvent : WaveEvent
		{
			private string enemyToSpawn;
			private int numToSpawn;
			private float minTimeToWaitBetweenSpawns;
			private float maxTimeToWaitBetweenSpawns;

			public RepeatSpawnEvent(string enemyName, int numSpawning, float minTimeToWait, float maxTimeToWait)
			{
				enemyToSpawn = enemyName;
				numToSpawn = numSpawning;
				minTimeToWaitBetweenSpawns = minTimeToWait;
				maxTimeToWaitBetweenSpawns = maxTimeToWait;
			}

			public override IEnumerator Activate(EnemySpawner spawner)
			{
				var actualNumToSpawn = numToSpawn;
				// The spawn count scales with difficulty in whole steps. With amount 4 and
				// normalized difficulty 0.5, the factor is (int)3.5 = 3, so 12 enemies spawn.
				actualNumToSpawn *= (int)(GameFieldManagerBehavior.NormalizedWorldDifficulty * 5 + 1);
				for (int i = 0; i < actualNumToSpawn; ++i)
				{
					spawner.SpawnEnemy(enemyToSpawn);

					// The gap shrinks from max toward min as difficulty rises. With the defaults
					// 0.75 and 0.05 at difficulty 0.5, it is 0.4 seconds.
					var timeToWait = Mathf.Lerp(maxTimeToWaitBetweenSpawns, minTimeToWaitBetweenSpawns, GameFieldManagerBehavior.NormalizedWorldDifficulty);
					while (timeToWait > 0)
					{
						timeToWait -= TimeManager.Instance.DeltaTime; // Wait using the timescale
						yield return null;
					}
				}
			}
		}
		
		private class WaitEvent : WaveEvent
		{
			private float timeToWait;
			
			public WaitEvent(float waitTime)
			{
				timeToWait = waitTime;
			}
			
			public override IEnumerator Activate (EnemySpawner spawner)
			{
				// Harder worlds shorten the wait, but it never drops below one second. Example: 10
				// seconds at normalized difficulty 0.5 waits 10 × 0.5 + 1 = 6 seconds.
				yield return new WaitForSeconds(timeToWait * (1 - GameFieldManagerBehavior.NormalizedWorldDifficulty) + 1);
			}
		}
		private class WaitForAllDeadEvent : WaveEvent
		{
			private float timeToWait;

			public WaitForAllDeadEvent(float waitTime)
			{
				timeToWait = waitTime;
			}

			public override IEnumerator Activate(EnemySpawner spawner)
			{
				// Scaled the same way as WaitEvent. The loop also ends as soon as the spawner's
				// list of live enemies is empty.
				var timeLeft = timeToWait * (1 - GameFieldManagerBehavior.NormalizedWorldDifficulty) + 1;
				while (timeLeft > 0)
				{
					yield return null;
					timeLeft -= TimeManager.Instance.DeltaTime;


					// If all spawns are dead, continue
					if (spawner.allSpawnedEnemies.Count == 0)
					{
						break;
					}
				}
				
			}
		}
		
		private class WaitForWaveDeadEvent : WaveEvent
		{
			private float timeToWait;
			
			public WaitForWaveDeadEvent(float waitTime)
			{
				timeToWait = waitTime;
			}
			
			public override IEnumerator Activate (EnemySpawner spawner)
			{
				var timeLeft = timeToWait;
				while (timeLeft > 0)
				{
					yield return null;
					timeLeft -= TimeManager.Instance.DeltaTime;

					// For each enemy in the wave, if it isn't dead, break
					int aliveEnemies = 0;
					// Unity objects that have been destroyed compare equal to null, so one
					// non-null entry is enough to know the wave still has a live enemy.
					foreach (var enemy in spawner.waveSpawnedEnemies)
					{
						if (enemy != null)
						{
							++aliveEnemies;
							break;
						}
					}
					if (aliveEnemies == 0)
						break;
				}
				if (timeLeft > 0)
				{
					Debug.Log("Wave ended early due to all enemies being destroyed.");
				}
			}
			
		}

		#endregion

		private enum WaveEventType
		{
			Spawn,
			RepeatSpawn,
			Wait,
			EndWait,
			SpawnGroup,
			SpawnOneInGroup
		}

		/// <summary>
		/// Attributes are read before ReadStartElement because once the reader moves into the
		/// children, they are no longer available. A missing difficulty attribute makes float.Parse
		/// throw.
		/// </summary>
		public WaveData(XmlReader reader, EnemySpawner owner)
		{
			eventQueue = new List<WaveEvent>();
			spawner = owner;

			Difficulty = float.Parse(reader.GetAttribute("difficulty"));
			MinDifficulty = float.Parse(reader.GetAttribute("minDifficulty"));
			MaxDifficulty = float.Parse(reader.GetAttribute("maxDifficulty"));

			reader.ReadStartElement("Wave");
			
			while (reader.IsStartElement())
			{
				string attributeType = reader.Name.ToLower();
				switch (attributeType)
				{
					case "spawn":
						eventQueue.Add(new SpawnEvent(reader.ReadElementContentAsString()));
						break;
					case "randomspawn":
						eventQueue.Add (new RandomSpawnEvent());
						// Assumes a self-closing element; a single Read moves past it to the next
						// sibling.
						reader.Read(); // Skip the empty element
						break;
						case "repeatspawn":
						var attribute = int.Parse(reader.GetAttribute("amount"));
						var minTimeString = reader.GetAttribute("minTime");
						var maxTimeString = reader.GetAttribute("maxTime");
						// When the attribute is missing, the gap defaults to 0.05 seconds at full
						// difficulty and 0.75 seconds at zero difficulty.
						var minTime = minTimeString != null ? float.Parse(minTimeString) : 0.05f;
						var maxTime = maxTimeString != null ? float.Parse (maxTimeString) : 0.75f;
						eventQueue.Add(new RepeatSpawnEvent(reader.ReadElementContentAsString(), attribute, minTime, maxTime));
						break;
					case "wait":
						eventQueue.Add(new WaitEvent(reader.ReadElementContentAsFloat()));
						break;
					case "waitforalldead":
						eventQueue.Add(new WaitForAllDeadEvent(reader.ReadElementContentAsFloat()));
						break;
					case "waitforwavedead":
						eventQueue.Add(new WaitForWaveDeadEvent(reader.ReadElementContentAsFloat()));
						break;
					case "enemygroup":
						// Group elements are recognized but not used; Skip jumps over the whole
						// subtree so their children are not parsed as events.
						reader.Skip();
						break;
					case "spawngroup":
						reader.Skip();
						break;
					case "spawnoneingroup":
						reader.Skip();
						break;
					default:
						Debug.LogWarning("Attempt to set non-existant attribute '" + attributeType + "' to '" + reader.ReadElementContentAsString() + "'");
						break;
				}
			}

			reader.ReadEndElement();
		}

		public IEnumerator SpawnWave()
		{
			foreach (WaveEvent e in eventQueue)
			{
				// Yielding the nested coroutine makes each event finish before the next one
				// starts, so waits really delay the spawns that follow them.
				yield return spawner.StartCoroutine(e.Activate(spawner));
			}
			WaveComplete();
		}

		private void WaveComplete()
		{
			if (OnWaveFinished != null)
			{
				OnWaveFinished();
			}
		}

		EnemySpawner spawner;
	}

	void Start ()
	{
		enemyBaseObjects = new List<EnemyData>();
		enemyBaseObjectsName = new Dictionary<string, EnemyData>();
		enemyWaves = new Dictionary<string, WaveData>();
		waveSpawnedEnemies = new List<GameObject>();
		allSpawnedEnemies = new LinkedList<GameObject>();
		LoadXMLEnemyTypes();
		LoadXMLWaves();
	}

	void Update()
	{
		// The flag is set to true every frame, so a new wave starts on any frame when no wave is
		// running.
		CreateEnemies = true;
		if (waveSpawning == false && CreateEnemies)
		{
			SpawnWave();
		}

		UpdateAllSpawnedEnemies();

		var player = GameFieldManagerBehavior.GetWorldRoot(gameObject).Player;
		if (player)
		{
			// A squared speed below 0.5 counts as standing still, which is a speed below about
			// 0.71.
			if (player.rigidbody.velocity.sqrMagnitude < 0.5f)
			{
				timeSinceLastPlayerMovement += TimeManager.Instance.DeltaTime;

				// The allowed still time shrinks from MaxTimePlayerCanStayStill to 0.5 seconds as
				// difficulty rises. With the default of 3 at difficulty 0.5, it is 1.75 seconds.
				var maxTime = Mathf.Lerp(MaxTimePlayerCanStayStill, 0.5f, GameFieldManagerBehavior.NormalizedWorldDifficulty);
				if (timeSinceLastPlayerMovement > maxTime)
				{
					timeSinceLastPlayerMovement = 0;
					var enemy = SpawnEnemy("TeleportEnemy");
					// Replaces the random spawn point chosen in SpawnEnemy, so the enemy appears
					// right on the player.
					enemy.transform.position = player.transform.position;
				}
			}
			else
			{
				timeSinceLastPlayerMovement = 0;
			}
		}
		else
		{
			timeSinceLastPlayerMovement = 0;
		}
	}

	public GameObject SpawnEnemy() // Spawns a random existing enemy.
	{
		int index = Random.Range(0, enemyBaseObjects.Count);
		string EnemyType = enemyBaseObjects[index].name;
		return SpawnEnemy(EnemyType);
	}

	/// <summary>
	/// Spawns an enemy of the named type.
	/// </summary>
	/// <returns>The spawned enemy.</returns>
	/// <param name="EnemyType">The name of the enemy to spawn.</param>
	public GameObject SpawnEnemy(string EnemyType)
	{
		var manager = GameFieldManagerBehavior.GetWorldRoot(gameObject);
		// Find random location to spawn in.
		Vector3 localSpawnLocation = new Vector3(Random.Range(-4.5f, 4.5f), Random.Range(-4.5f, 4.5f), 0);
		if (manager.Player)
		{
			// Keeps choosing points in the 9 × 9 local square until one is at least
			// MinSpawnDistance from the player. Both positions are local to the world root.
			while (Vector3.Distance(manager.Player.transform.localPosition, localSpawnLocation) < MinSpawnDistance)
			{
				localSpawnLocation = new Vector3(Random.Range(-4.5f, 4.5f), Random.Range(-4.5f, 4.5f), 0);
				continue;
			}
		}
		
		// Instantiate
		var enemyData = enemyBaseObjectsName[EnemyType];
		var enemyBase = enemyData.Base;
		GameObject enemy = Instantiate(enemyBase) as GameObject;
		waveSpawnedEnemies.Add(enemy);
		// With no player present, a new enemy is tracked only if the list is empty, so
		// WaitForAllDead can still see at least one enemy.
		if (manager.Player != null || allSpawnedEnemies.Count == 0)
		{
			allSpawnedEnemies.AddFirst(enemy);
		}
		var enemyScript = enemy.GetComponentInChildren<BaseEnemyBehavior>();
		// The BaseEnemyBehavior component is looked up in the prefab's children. A prefab without
		// one fails here.
		enemyScript.ScoreValue = enemyData.scoreValue;

		
		// Position in game.
		enemy.transform.parent = manager.transform;
		enemy.transform.localPosition = localSpawnLocation;
		
		// Sound
		var menuItemViewer = GameObject.FindGameObjectWithTag("MenuItemViewer");
		// The sound object is parented under the MenuItemViewer and placed at the enemy's local
		// position. It plays at reduced volume while an upgrade is being given.
		if (menuItemViewer && PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled)
		{
			var scoreUpdater = GameObject.FindGameObjectWithTag("ScoreUpdater").GetComponent<InGameScoreUpdater>();
			
			var spawnSound = new GameObject("EnemySpawnSound");
			spawnSound.AddComponent(typeof(AudioSource));
			spawnSound.AddComponent(typeof(AudioDestroyOnFinish));
			spawnSound.transform.parent = menuItemViewer.transform;
			spawnSound.transform.localPosition = enemy.transform.localPosition;
			spawnSound.audio.clip = this.EnemySpawnedSound[enemyData.spawnSound];
			spawnSound.audio.loop = false;
			spawnSound.audio.minDistance = 4.0f;
			if (scoreUpdater.IsGivingUpgrade)
			{
				spawnSound.audio.volume = 0.4f;
			}
			spawnSound.audio.Play();
		}

		return enemy;
	}

	public void SpawnWave() // Chooses a random wave of enemies to spawn which is appropriate for the current difficulty.
	{
		List<WaveData> allPossibleWaves = new List<WaveData>(enemyWaves.Values);
		List<WaveData> waveStoreWithinDifficulty = new List<WaveData>();
		
		foreach (WaveData w in allPossibleWaves)
		{
			// Both bounds are strict, so a wave whose MinDifficulty equals the current difficulty
			// is not chosen.
			if (w.MinDifficulty < GameFieldManagerBehavior.WorldDifficulty && w.MaxDifficulty > GameFieldManagerBehavior.WorldDifficulty)
			{
				waveStoreWithinDifficulty.Add(w);
			}
		}
		
		if (waveStoreWithinDifficulty.Count == 0)
		{
			Debug.LogError("No serialized waves fall within the current difficulty of " + GameFieldManagerBehavior.WorldDifficulty + "!");
			// Falls back to any loaded wave, ignoring difficulty, so spawning still goes on.
			SpawnWave(allPossibleWaves[Random.Range(0,allPossibleWaves.Count)]);
			return;
		}
		
		if (waveStoreWithinDifficulty.Count == 1)
		{
			Debug.LogWarning ("Only one possibly random wave to spawn!");
		}
		
		
		int index = Random.Range(0, waveStoreWithinDifficulty.Count);
		// Chooses again until the result differs from the last wave. The count check stops this
		// loop when only one wave is possible.
		while (waveStoreWithinDifficulty[index] == lastWaveSpawned && waveStoreWithinDifficulty.Count != 1)
		{
			index = Random.Range (0, waveStoreWithinDifficulty.Count);
		}
		WaveData waveToSpawn = waveStoreWithinDifficulty[index];
		SpawnWave(waveToSpawn);
	}
	public void SpawnWave(string waveName) // Spawns the wave with the identifier specified by the string inputted as waveName.
	{
		if (!enemyWaves.ContainsKey(waveName))
		{
			Debug.LogError ("Attempt to spawn wave " + waveName + " failed because it didn't exist.");
			return;
		}
		SpawnWave (enemyWaves[waveName]);
	}
	private void SpawnWave(WaveData wave)
	{
		lastWaveSpawned = wave; // Record wave that is being spawned
		waveSpawning = true; // Prevent highjacking the spawner with simultaneous waves
		waveSpawnedEnemies.Clear(); // Clear out this wave's enemy cache
		StartCoroutine(wave.SpawnWave()); // Activate this wave's event queue
		// The wave's difficulty is split across the active dimensions. A wave worth 2 with 2
		// dimensions active adds 1.
		PlayerDataManager.Instance.CurrentDifficulty += wave.Difficulty / ScreenManager.Instance.NumberOfDimensionsActive;
	}

	void LoadXMLEnemyTypes()
	{
		var stringReader = new StringReader(EnemyTypes.text);
		
		var settings = new XmlReaderSettings();
		settings.IgnoreComments = true;
		settings.IgnoreWhitespace = true;

		using (XmlReader reader = XmlReader.Create(stringReader, settings))
		{
			// Moves to the first node, such as the XML declaration, so that ReadStartElement can
			// find the root element.
			reader.Read();
			reader.ReadStartElement("EnemyDefinitions");
			while (reader.IsStartElement() && reader.Name == "EnemyType")
			{
				var data = new EnemyData(reader);
				enemyBaseObjects.Add(data);
				// Names are dictionary keys. A duplicate name makes Add throw, and SpawnEnemy
				// looks types up by this exact name.
				enemyBaseObjectsName.Add(data.name, data);
			}

			reader.ReadEndElement();
		}
	}

	void LoadXMLWaves()
	{
		var stringReader = new StringReader(Waves.text);
		
		var settings = new XmlReaderSettings();
		settings.IgnoreComments = true;
		settings.IgnoreWhitespace = true;

		using (XmlReader reader = XmlReader.Create(stringReader, settings))
		{
			reader.Read();
			reader.ReadStartElement("WaveDefinitions");
			
			while (reader.IsStartElement() && reader.Name == "Wave")
			{
				// Read before constructing WaveData, because the constructor moves the reader past
				// this element.
				var name = reader.GetAttribute("name");
				var wave = new WaveData(reader, this);
				// Subscribed once per wave at load, so finishing any wave clears waveSpawning.
				wave.OnWaveFinished += WaveFinished;
				enemyWaves.Add(name, wave);
			}
			
			reader.ReadEndElement();
		}
	}

	void WaveFinished()
	{

		waveSpawning = false;
	}

	void UpdateAllSpawnedEnemies()
	{
		// Next is read before Remove because a removed node no longer links to the rest of the
		// list.
		var currentNode = allSpawnedEnemies.First;
		while (currentNode != null)
		{
			if (currentNode.Value == null)
			{
				var toDelete = currentNode;
				currentNode = currentNode.Next;
				allSpawnedEnemies.Remove(toDelete);
			}
			else
			{
				currentNode = currentNode.Next;
			}
		}
	}
}
