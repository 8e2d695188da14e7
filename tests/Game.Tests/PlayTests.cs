/*
 * Plays the game scene (level 2) through the GameTest helpers and checks ship movement, aiming and
 * firing, waves and difficulty, scoring, death and respawn, game over, the pause menu, enemy
 * motion and wave choice. Most tests call StopWaves first, so only the enemies they spawn are on
 * the field. Aim and KillShip give one frame of aim input or a death by an enemy spawned on the
 * ship.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// Read from field 0's player at each use, not kept.
	/// </summary>
	static Transform Ship { get { return Field(0).Player.transform; } }

	/// <summary>
	/// Holds both shoot axes for exactly one frame, then zeroes them, so later frames get no aim
	/// input unless it is set again.
	/// </summary>
	static void Aim(float x, float y)
	{
		Input.SetAxis("ShootHorizontal", x);
		Input.SetAxis("ShootVertical", y);
		Frames(1);
		Input.SetAxis("ShootHorizontal", 0);
		Input.SetAxis("ShootVertical", 0);
	}

	/// <summary>
	/// Kept in a local so the same object can be checked after it is destroyed; the loop stops as
	/// soon as the ship is gone, and the test fails if it is still alive after ten frames.
	/// </summary>
	static void KillShip()
	{
		Transform ship = Ship;
		Spawn("TrackerEnemy", ship.localPosition);
		for (int i = 0; i < 10 && ship; i++) Frames(1);
		Assert.False(ship);
	}

	[Fact]
	public void TheFieldIsBuiltAndTheShipMovesAimsAndFires()
	{
		StartGame();
		StopWaves();
		Assert.Single(ScreenManager.Instance.GameFields);
		Assert.Equal("PanelWorld(Clone)", Field(0).name);
		Assert.Equal(49, All<PanelBehavior>().Length);

		Input.SetAxis("Horizontal", -1);
		Seconds(0.5f);
		Input.SetAxis("Horizontal", 0);
		Assert.True(Ship.position.x < -0.5f);
		Vector3 anchor = GameObject.Find("CameraAnchor").transform.position;
		// The camera sits a quarter of the way from the anchor toward the ship: with the anchor at
		// x 0 and the ship at x -1, it is at x -0.25, give or take 0.05.
		Assert.True(Vector3.Distance(Field(0).FieldCamera.transform.position, Ship.position * 0.25f + anchor * 0.75f) < 0.05f);

		// The short lifetime keeps each bullet within 3.2 units ahead of the ship. A bullet flies
		// along its local up, and every heading must be within 10 degrees of +x.
		PlayerDataManager.Instance.playerStats.bulletLifetime = 0.5f;
		Aim(1, 0);
		Assert.True(InputManager.Instance.AimingVector == new Vector3(1, 0, 0));
		Frames(1);
		// One frame after the aim, the reticle is 3.5 units from the ship along the aim.
		Assert.True(Vector3.Distance(GameObject.Find("Reticle").transform.position, Ship.position + new Vector3(3.5f, 0, 0)) < 0.01f);
		Frames(59);
		BulletBehavior[] bullets = All<BulletBehavior>();
		Assert.InRange(bullets.Length, 2, 3);
		foreach (BulletBehavior b in bullets)
		{
			Vector3 direction = b.transform.rotation * Vector3.up;
			Assert.InRange(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, -10f, 10f);
			Assert.True(b.transform.position.x - Ship.position.x < 3.2f);
		}

		// With a lifetime of 2, a bullet gets past x 4.5 before its death particles appear; once
		// StopShoot is held, no bullet is left after 1.1 seconds.
		PlayerDataManager.Instance.playerStats.bulletLifetime = 2;
		Seconds(1.5f);
		Assert.Contains(All<DeathParticleBehavior>(), p => p.name == "BulletDeathParticles(Clone)" && p.transform.position.x > 4.5f);
		Input.HoldButton("StopShoot");
		Seconds(1.1f);
		Assert.Empty(All<BulletBehavior>());

		Input.SetAxis("Horizontal", 1);
		Seconds(4);
		// Four seconds of holding right leave the ship between x 4 and 5.2.
		Assert.InRange(Ship.position.x, 4f, 5.2f);
	}

	[Fact]
	public void WavesComeByDifficultyAStillShipDrawsATeleporterAndTheDifficultyClimbs()
	{
		StartGame();
		float difficulty = PlayerDataManager.Instance.CurrentDifficulty;
		// At the start the difficulty is between 17 and 18.1. The first wave's enemies are of the
		// three listed kinds and at least 1.9 units from the ship.
		Assert.InRange(difficulty, 17, 18.1f);
		Frames(1);
		BaseEnemyBehavior[] enemies = All<BaseEnemyBehavior>();
		Assert.NotEmpty(enemies);
		foreach (BaseEnemyBehavior e in enemies)
		{
			Assert.Contains(e.name, new[] { "TrackerEnemy(Clone)", "RandomWanderEnemy(Clone)", "CubeEnemy(Clone)" });
			Assert.True(Vector3.Distance(e.transform.position, Ship.position) >= 1.9f);
		}

		// After 2.7 seconds without moving, the difficulty is more than 0.1 higher, and a single
		// teleporter has placed its radial marker on the ship.
		Seconds(2.7f);
		Assert.True(PlayerDataManager.Instance.CurrentDifficulty > difficulty + 0.1f);
		Assert.Single(All<TeleportEnemyBehavior>());
		Assert.True(Vector3.Distance(GameObject.Find("TeleportRadial(Clone)").transform.position, Ship.position) < 0.01f);
	}

	[Fact]
	public void ABulletKillsAnEnemyForItsScoreShownByTheGameUI()
	{
		StartGame();
		StopWaves();
		GameObject enemy = Spawn("TrackerEnemy", new Vector3(3, 0, 0));
		Aim(1, 0);
		// Waits up to 120 frames and stops as soon as the enemy is destroyed.
		for (int i = 0; i < 120 && enemy; i++) Frames(1);

		Assert.False(enemy);
		Assert.Equal(25u, PlayerDataManager.Instance.PlayerScore);
		Assert.NotNull(GameObject.Find("TrackerEnemyDeathParticles(Clone)"));
		Assert.NotNull(GameObject.Find("EnemyDeathSound"));
		// The tracker's 25 points count at once, but the padded score label only shows them a few
		// seconds later.
		Assert.DoesNotContain("0000000025", GUI.LastFrameLabels);
		Seconds(3);
		Assert.Contains("0000000025", GUI.LastFrameLabels);
	}

	[Fact]
	public void AnEnemyKillsTheShipWhichComesBackInvulnerableAfterALife()
	{
		StartGame();
		StopWaves();
		PlayerDataManager data = PlayerDataManager.Instance;
		// A death at difficulty 20 takes a quarter, 5, leaving 15.
		data.CurrentDifficulty = 20;
		Light light = GameObject.Find("PlayerLight").GetComponent<Light>();
		GameObject reticle = GameObject.Find("Reticle");
		StayBetweenObjects cameraTracker = Field(0).FieldCamera.GetComponent<StayBetweenObjects>();
		KillShip();
		Frames(2);

		Assert.NotNull(GameObject.Find("PlayerDeathParticles(Clone)"));
		Assert.NotNull(GameObject.Find("PlayerDeathScreenFlash(Clone)"));
		Assert.InRange(data.CurrentDifficulty, 15, 15.1f);
		Assert.False(light.enabled);
		Assert.False(reticle.activeSelf);
		Assert.False(cameraTracker.enabled);

		// After 3.1 seconds the ship is back with 4 lives on the InvulnerablePlayer layer, so a
		// tracker spawned on it for 1.2 seconds does not kill it; two seconds after that it is on
		// the Player layer again.
		Seconds(3.1f);
		Assert.Equal(4, data.PlayerLivesLeft);
		Assert.Equal("InvulnerablePlayer", LayerMask.LayerToName(Ship.gameObject.layer));
		Assert.True(light.enabled);
		Assert.True(reticle.activeSelf);
		Spawn("TrackerEnemy", Ship.localPosition);
		Seconds(1.2f);
		Assert.True(Ship);
		Assert.True(cameraTracker.enabled);
		StopWaves();
		Seconds(2);
		Assert.Equal("Player", LayerMask.LayerToName(Ship.gameObject.layer));
	}

	[Fact]
	public void TheLastLifeLostShowsGameOverAndTheScoreScreen()
	{
		StartGame();
		StopWaves();
		PlayerDataManager data = PlayerDataManager.Instance;
		// A death with one life left drops the count to 0 without a game over; only the next
		// death, with no life left, ends the game.
		data.PlayerLivesLeft = 1;
		KillShip();
		Seconds(6.5f);
		Assert.Equal(0, data.PlayerLivesLeft);
		Assert.Null(GameObject.Find("GameOver(Clone)"));
		data.CurrentDifficulty = 40;

		KillShip();
		Seconds(4.2f);
		GameObject gameOver = GameObject.Find("GameOver(Clone)");
		Assert.True(Logged("Game over!"));
		// 4.2 seconds after that death the GameOver overlay has an alpha of 0.4 to three places.
		// The volume falls below 0.2 a second later, and two seconds on level 3 is up with the
		// volume back at 1.
		Assert.Equal(0.4f, gameOver.GetComponent<Renderer>().material.GetColor("_Color").a, 3);
		Assert.True(Field(0).WorldGameOver);
		Seconds(1);
		Assert.True(AudioListener.volume < 0.2f);
		Seconds(2);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(1, AudioListener.volume);
		Assert.InRange(data.PersistantDifficulty, 18.5f, 19);
	}

	[Fact]
	public void AGameOverWhileAnUpgradeThatIsNotALifeIsPendingReachesTheScoreScreen()
	{
		StartToMainMenu();
		PlayerDataManager data = PlayerDataManager.Instance;
		data.PlayerTotalScore = 2800;
		Choose("Play Game");
		Frames(2);
		StopWaves();
		data.PlayerLivesLeft = 0;
		KillShip();
		// The round score of 300 is set 0.3 seconds before the respawn time runs out, so an
		// upgrade is pending when the field reports game over with 2800 banked. The test then
		// expects the score screen and a rate of fire of 0.15.
		Seconds(Field(0).PlayerWatcher.RespawnTime - 0.3f);
		data.PlayerScore = 300;
		for (int i = 0; i < 60 && !Field(0).WorldGameOver; i++) Frames(1);
		Assert.True(One<InGameScoreUpdater>().UpgradePending);
		Seconds(7);
		Assert.Equal(0.15f, data.playerStats.rateOfFire);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void AFieldFoundInTheSceneEndsTheGameWhenItIsLost()
	{
		StartToMainMenu();
		Engine.LoadScene(2);
		// A PanelWorld is put into level 2 before its first frame. The game logs that it found
		// one, and losing that field still leads to level 3.
		UnityEngine.Object.Instantiate(Resources.Load("Worlds/PanelWorld"));
		Frames(2);
		Assert.True(Logged("There were game fields found."));
		StopWaves();
		PlayerDataManager.Instance.PlayerLivesLeft = 0;
		KillShip();
		Seconds(10);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void PauseStopsTheGameAndOffersItsMenus()
	{
		StartGame();
		Press("Quit");
		Assert.Equal("Pause", TopMenu().MenuName);
		// The pause menu sets the time scale to 0, and a second of frames leaves every enemy where
		// it was.
		Assert.Equal(0, Time.timeScale);
		Vector3[] before = All<BaseEnemyBehavior>().Select(e => e.transform.position).ToArray();
		Seconds(1);
		Assert.Equal(before, All<BaseEnemyBehavior>().Select(e => e.transform.position).ToArray());
		Choose("Resume Game");
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(All<GameMenu>());

		// Losing focus opens the pause menu just as Quit does.
		Engine.SendToAll("OnApplicationFocus", false);
		Frames(2);
		Assert.Equal("Pause", TopMenu().MenuName);
		Choose("Options   >");
		Assert.Equal("Options", TopMenu().MenuName);
		Choose("Back", "How To Play");
		// How To Play from the pause menu hides the first child of ScoreUpdater until a key closes
		// it.
		Assert.False(GameObject.Find("ScoreUpdater").transform.GetChild(0).gameObject.activeSelf);
		Input.PressAnyKey();
		Frames(2);
		Assert.Equal("Pause", TopMenu().MenuName);

		Choose("Restart Game");
		Assert.Equal("Confirmation", TopMenu().MenuName);
		Choose("No");
		Assert.Equal("Pause", TopMenu().MenuName);
		GameFieldManagerBehavior field = Field(0);
		// Restart with Yes reloads level 2, builds a new field after one frame and sets the time
		// scale back to 1.
		Choose("Restart Game", "Yes");
		Assert.Equal(2, Application.loadedLevel);
		Frames(1);
		Assert.NotSame(field, Field(0));
		Assert.Equal(1, Time.timeScale);

		Press("Quit");
		Choose("Credits", "Yes");
		Assert.Equal(4, Application.loadedLevel);
	}

	[Fact]
	public void EachEnemyKindMovesInItsOwnWay()
	{
		StartGame();
		StopWaves();
		Transform tracker = Spawn("TrackerEnemy", new Vector3(3, 3, 0)).transform;
		// Rigidbody shortcut of the GameObject, read so the velocity can be checked every frame.
		Rigidbody cube = Spawn("CubeEnemy", new Vector3(3, -2, 0)).rigidbody;
		Rigidbody wanderer = Spawn("RandomWanderEnemy", new Vector3(-3, 3, 0)).rigidbody;
		Transform teleporter = Spawn("TeleportEnemy", new Vector3(-3, -3, 0)).transform;
		float trackerDistance = Vector3.Distance(tracker.position, Ship.position);
		bool wandererLeft = false, wandererRight = false;
		for (int i = 0; i < 60; i++)
		{
			Frames(1);
			Vector3 v = cube.velocity;
			// The cube moves only toward -x, from 3 to between 1.8 and 2.2 in 60 frames. The
			// wanderer goes both ways and is moving at under 0.5 at the end, and the tracker
			// closes on the ship by more than 0.3.
			Assert.True(v.y == 0 && v.x <= 0);
			wandererLeft |= wanderer.velocity.x < 0;
			wandererRight |= wanderer.velocity.x > 0;
		}
		Assert.True(Vector3.Distance(tracker.position, Ship.position) < trackerDistance - 0.3f);
		Assert.InRange(cube.transform.position.x, 1.8f, 2.2f);
		Assert.True(wandererLeft && wandererRight);
		Assert.True(wanderer.velocity.magnitude < 0.5f);

		// The teleporter itself is away at y of about 97 (rounded to whole units) while its radial
		// marker sits at its spawn point; three seconds later it stands at that point.
		Assert.Equal(97, teleporter.position.y, 0);
		Assert.True(Vector3.Distance(GameObject.Find("TeleportRadial(Clone)").transform.position, new Vector3(-3, -3, 0)) < 0.01f);
		Seconds(3);
		Assert.True(Vector3.Distance(teleporter.position, new Vector3(-3, -3, 0)) < 0.01f);
	}

	[Fact]
	public void AWaveIsChosenWithinTheDifficultyAndNotTwiceInARow()
	{
		StartGame();
		StopWaves();
		EnemySpawner spawner = Field(0).EnemyCreator;
		object last = null;
		for (int i = 0; i < 12; i++)
		{
			// Set before each call, so every wave is picked at exactly 30. Each wave's range must
			// hold 30, and no wave may follow itself; the wave and its bounds are private fields
			// read through Member.
			PlayerDataManager.Instance.CurrentDifficulty = 30;
			spawner.SpawnWave();
			object wave = Member(spawner, "lastWaveSpawned");
			Assert.InRange(30, (float)Member(wave, "MinDifficulty"), (float)Member(wave, "MaxDifficulty"));
			Assert.NotSame(last, wave);
			last = wave;
		}
		// A difficulty of -5 matches no wave and a name that isn't defined matches nothing; both
		// are logged.
		PlayerDataManager.Instance.CurrentDifficulty = -5;
		spawner.SpawnWave();
		Assert.True(Logged("No serialized waves fall within the current difficulty of -5!"));
		spawner.SpawnWave("NoSuchWave");
		Assert.True(Logged("Attempt to spawn wave NoSuchWave failed because it didn't exist."));
	}

	[Fact]
	public void TheSpawnerReportsAndSkipsElementsItDoesNotKnow()
	{
		StartGame();
		StopWaves();
		PlayerDataManager.Instance.playerSettings.SoundEffectsEnabled = false;
		GameObject holder = new GameObject("TestSpawner");
		holder.transform.parent = Field(0).transform;
		// A spawner of its own, under field 0, gets both XML texts before its first frame, so it
		// is built from them.
		EnemySpawner spawner = holder.AddComponent<EnemySpawner>();
		spawner.EnemyTypes = new TextAsset("<?xml version=\"1.0\"?><EnemyDefinitions><EnemyType><Name>TrackerEnemy</Name>"
			+ "<Colour>red</Colour><Prefab>Enemies/TrackerEnemy</Prefab><Score>7</Score></EnemyType></EnemyDefinitions>");
		spawner.Waves = new TextAsset("<?xml version=\"1.0\"?><WaveDefinitions><Wave name=\"Only\" difficulty=\"1\" minDifficulty=\"-1\" "
			+ "maxDifficulty=\"101\"><Dance>twice</Dance><Spawn>TrackerEnemy</Spawn><Wait>1</Wait></Wave></WaveDefinitions>");
		Frames(2);
		// Unknown elements are reported with lower-cased names and skipped, and the Score element
		// still sets the tracker's value to 7.
		Assert.True(Logged("Attempt to set non-existant attribute 'colour' to 'red'"));
		Assert.True(Logged("Attempt to set non-existant attribute 'dance' to 'twice'"));
		Assert.Equal(7u, All<TrackerEnemyBehavior>().Single().ScoreValue);
	}

	[Fact]
	public void ADeathTakesAQuarterOfTheDifficultyButNeverMoreThanTen()
	{
		StartGame();
		StopWaves();
		// A quarter of 80 is 20, which is capped at 10, so one death leaves 70.
		PlayerDataManager.Instance.CurrentDifficulty = 80;
		KillShip();
		Frames(2);
		Assert.InRange(PlayerDataManager.Instance.CurrentDifficulty, 70, 70.1f);
	}
}
