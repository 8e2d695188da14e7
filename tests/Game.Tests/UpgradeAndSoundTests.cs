/*
 * Starts a game with enemy waves stopped and writes scores, lives, handicaps and difficulty
 * straight into PlayerDataManager, then lets frames or seconds pass and checks what the scene
 * does. The checks cover upgrades, how fields open and where they sit, slow motion and zoom, and
 * the music and effect volumes. They also cover how a field with no lives left hands its enemies
 * to a living field, and the decor scripts and menu switches.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UpgradeAndSoundTests : GameTest
{
	/// <summary>
	/// Looked up again on each access, so Assert.Same can show that one music source survives moves
	/// between menus and play.
	/// </summary>
	static AudioSource Music { get { return GameObject.FindGameObjectWithTag("BGM").GetComponent<AudioSource>(); } }
	static TextMesh UpgradeText { get { return GameObject.Find("UpgradeText").GetComponent<TextMesh>(); } }
	/// <summary>
	/// Viewport rect of a field's camera, in screen fractions, used to check how the screen is
	/// split.
	/// </summary>
	static Rect CameraRect(int field) { return Field(field).FieldCamera.rect; }

	[Fact]
	public void UpgradesInPlayDimTheMusicTakeEffectAndOpenMoreFields()
	{
		StartGame();
		StopWaves();
		Seconds(1);
		PlayerDataManager data = PlayerDataManager.Instance;
		// Scores are set directly, and with waves stopped nothing else changes them during the
		// test.
		data.PlayerTotalScore = 300;
		data.PlayerScore = 100;
		Frames(2);
		Assert.Equal("Next: an extra life", UpgradeText.text);
		Assert.InRange(GameObject.Find("ProgressBar").transform.localScale.x, 0.79f, 0.81f);

		// Reaching 300 here grants the extra life: lives rise to 6, the upgrade noise spawns and
		// the music dips to about 0.14, then returns to 1 after another 1.6 seconds.
		data.PlayerScore = 300;
		Seconds(0.6f);
		Assert.InRange(Music.volume, 0.12f, 0.16f);
		Assert.NotNull(GameObject.Find("PlayerUpgradeNoise(Clone)"));
		Assert.Equal(6, data.PlayerLivesLeft);
		Assert.Equal("Next: a second field", UpgradeText.text);
		Seconds(1.6f);
		Assert.Equal(1f, Music.volume);

		// At 1300 a second field opens and the two cameras split the screen into left and right
		// halves.
		data.PlayerScore = 1300;
		Seconds(2.5f);
		Assert.Equal(2, ScreenManager.Instance.WorldCount);
		Assert.Equal(new Rect(0, 0, 0.5f, 1), CameraRect(0));
		Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), CameraRect(1));
		StopWaves();
		// One horizontal input moves both players, so their local positions match exactly.
		Input.SetAxis("Horizontal", 1);
		Seconds(0.5f);
		Assert.True(Field(0).Player.transform.localPosition.x > 0.3f);
		Assert.Equal(Field(0).Player.transform.localPosition, Field(1).Player.transform.localPosition);
		Input.SetAxis("Horizontal", 0);

		// 11801 passes several thresholds at once, and ten seconds let every one be applied: four
		// fields in a quad layout, with field 0 top-left and field 3 bottom-right.
		data.PlayerScore = 11801;
		Seconds(10);
		Assert.Equal(0.15f, data.playerStats.rateOfFire);
		Assert.Equal(6f, data.playerStats.weaponSpread);
		Assert.Equal(1.4f, data.playerStats.bulletLifetime);
		Assert.Equal(4, ScreenManager.Instance.WorldCount);
		Assert.Equal(new Rect(0, 0.5f, 0.5f, 0.5f), CameraRect(0));
		Assert.Equal(new Rect(0.5f, 0, 0.5f, 0.5f), CameraRect(3));
		Assert.Equal("Next: two lives and the fastest fire", UpgradeText.text);
	}

	[Fact]
	public void AnUpgradeIsGrantedOnReachingItsThreshold()
	{
		StartGame();
		StopWaves();
		// 499 grants nothing and exactly 500 grants the life, so the threshold is inclusive.
		PlayerDataManager.Instance.PlayerScore = 499;
		Seconds(3);
		Assert.Equal(5, PlayerDataManager.Instance.PlayerLivesLeft);
		PlayerDataManager.Instance.PlayerScore = 500;
		Seconds(3);
		Assert.Equal(6, PlayerDataManager.Instance.PlayerLivesLeft);
	}

	[Fact]
	public void FieldsOpenOneTwoFourAndNoFurtherAtTheirRelativePlaces()
	{
		StartGame();
		StopWaves();
		ScreenManager screens = ScreenManager.Instance;
		// Each call doubles the count, 1 to 2 to 4, and a third call keeps 4 and logs the refusal.
		screens.OpenGameField();
		Assert.Equal(2, screens.WorldCount);
		screens.OpenGameField();
		Assert.Equal(4, screens.WorldCount);
		screens.OpenGameField();
		Assert.Equal(4, screens.WorldCount);
		Assert.True(Logged("Can't open more than 4 screens."));
		Assert.Equal(new Vector3(300, 0, 0), Field(3).transform.position);

		// Relative offsets are in 12-unit steps: field 1 lies right of field 0 and field 3 lies
		// below field 1, so the offset from field 3 to field 0 is (-12, 12).
		Assert.Equal(new Vector3(12, 0, 0), screens.GetRelativeWorldPosition(Field(0), Field(1)));
		Assert.Equal(new Vector3(0, -12, 0), screens.GetRelativeWorldPosition(Field(1), Field(3)));
		Assert.Equal(new Vector3(-12, 12, 0), screens.GetRelativeWorldPosition(Field(3), Field(0)));
	}

	[Fact]
	public void SlowMotionAndZoomEaseInNearAnEnemyOnlyWhenSwitchedOn()
	{
		StartGame();
		StopWaves();
		ScreenManager.Instance.OpenGameField();
		// A tracker at x 1.2 drops timeScale into 0.05 to 0.6 and moves the camera's t to 0.5 to
		// 0.76; with both handicaps off, timeScale is 1 and t is 0.25.
		Spawn("TrackerEnemy", new Vector3(1.2f, 0, 0));
		Frames(2);
		Assert.InRange(Time.timeScale, 0.05f, 0.6f);
		Assert.InRange(Field(0).FieldCamera.GetComponent<StayBetweenObjects>().t, 0.5f, 0.76f);

		PlayerDataManager.Instance.playerHandicaps.SlowMotion = false;
		PlayerDataManager.Instance.playerHandicaps.Zoom = false;
		Frames(2);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0.25f, Field(0).FieldCamera.GetComponent<StayBetweenObjects>().t);
	}

	[Fact]
	public void AFieldOutOfLivesSendsItsEnemiesAwayAndALifeGainedRevivesIt()
	{
		StartGame();
		StopWaves();
		ScreenManager screens = ScreenManager.Instance;
		screens.OpenGameField();
		PlayerDataManager data = PlayerDataManager.Instance;
		// Lives are zeroed first, so destroying the player ends field 0 after 3.2 seconds and
		// leaves one world alive.
		data.PlayerLivesLeft = 0;
		GameObject enemy = Spawn("TrackerEnemy", new Vector3(3, 3, 0));
		UnityEngine.Object.Destroy(Field(0).Player.gameObject);
		Seconds(3.2f);
		Assert.True(Field(0).WorldGameOver);
		Assert.Equal(1, screens.AliveWorlds);
		// The enemy of a dead field stops repelling walls and heads for x 12; placed just short of
		// that point, it moves into field 1 and reappears at x -12.
		Assert.False(enemy.GetComponent<WallRepeller>().enabled);
		Vector3 exit = (Vector3)Member(enemy.GetComponent<TrackerEnemyBehavior>(), "OverridePosition");
		Assert.Equal(12, exit.x);
		enemy.transform.localPosition = exit - new Vector3(0.3f, 0, 0);
		Frames(2);
		Assert.Same(Field(1).transform, enemy.transform.parent);
		Assert.Equal(-12, enemy.transform.localPosition.x, 0);

		// A gained life revives field 0 at once and is spent, so lives return to 0.
		data.PlayerLivesLeft = 1;
		Frames(2);
		Assert.False(Field(0).WorldGameOver);
		Assert.True(Field(0).Player);
		Assert.Equal(0, data.PlayerLivesLeft);

		UnityEngine.Object.Destroy(Field(1).Player.gameObject);
		Seconds(3.2f);
		Assert.True(Field(1).WorldGameOver);
		// Once field 1 dies too, the enemy's exit target flips to x -12.
		Assert.Equal(-12, ((Vector3)Member(enemy.GetComponent<TrackerEnemyBehavior>(), "OverridePosition")).x);
		UnityEngine.Object.Destroy(enemy);
		Seconds(5);
		// The loaded level moves to 2 after five seconds, then to 3 once field 0's player is also
		// destroyed.
		Assert.Equal(2, Application.loadedLevel);
		UnityEngine.Object.Destroy(Field(0).Player.gameObject);
		Seconds(7.5f);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void TheMusicLoopsLivesOnFollowsItsSwitchAndFadesUnderMenus()
	{
		Engine.LoadScene(0);
		Frames(2);
		AudioSource music = Music;
		// The intro clip plays first, and after a second the same source switches to the looping
		// clip.
		Assert.Equal("MusicIntro", music.clip.name);
		Assert.True(music.isPlaying);
		Seconds(1);
		Assert.Equal("MusicLoop", music.clip.name);
		Assert.True(music.loop);

		Seconds(4);
		Assert.Same(music, Music);
		Assert.Equal(0.25f, music.volume, 2);
		// In menus the music sits at 0.25, and the On and Off choices stop and start that same
		// source.
		Choose("Options   >", "Sound   >", "Music  >", "Off");
		Assert.False(music.isPlaying);
		Choose("Music  >", "On");
		Assert.True(music.isPlaying);

		// With effects off, the game music rises to 1 and the ambience plays, but a shot's noise
		// spawns at volume 0 and is gone by 1.1 seconds.
		Choose("Sound Effects  >", "Off", "Back", "Back", "Play Game");
		Frames(2);
		Assert.Same(music, Music);
		Seconds(0.6f);
		Assert.Equal(1f, music.volume, 2);
		AudioSource ambience = GameObject.Find("Ambience").audio;
		Assert.True(ambience.isPlaying);

		Input.SetAxis("ShootHorizontal", 1);
		Frames(3);
		AudioSource shot = GameObject.Find("BulletNoise(Clone)").audio;
		Assert.Equal(0, shot.volume);
		Seconds(1.1f);
		Assert.False(shot);
		StopWaves();
		Spawn("TrackerEnemy", new Vector3(3, 0, 0));
		Seconds(1);
		// A kill with effects off makes no death sound but still scores.
		Assert.Null(GameObject.Find("EnemyDeathSound"));
		Assert.True(PlayerDataManager.Instance.PlayerScore > 0);

		// Quitting stops the ambience and fades the music back to 0.25; switching music off then
		// silences both.
		Press("Quit");
		Assert.False(ambience.isPlaying);
		Seconds(0.6f);
		Assert.Equal(0.25f, music.volume, 2);
		Choose("Options   >", "Sound   >", "Music  >", "Off");
		Assert.False(ambience.isPlaying);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void TheDecorAndPlacedScriptsFollowTheGame()
	{
		StartGame();
		StopWaves();
		// Fixes Unity's random sequence before the fields open, so runs repeat.
		UnityEngine.Random.seed = 2;
		ScreenManager.Instance.OpenGameField();
		ScreenManager.Instance.OpenGameField();
		Frames(2);
		GameFieldManagerBehavior city = ScreenManager.Instance.GameFields.First(f => f.name == "CityWorld(Clone)");
		Transform tube = city.GetComponentsInChildren<TubeMover>()[0].transform;
		float z = tube.position.z;
		Frames(10);
		// After ten frames the tube is 0.1 lower in z, and fifty frames later it is above 140.
		Assert.Equal(z - 0.1f, tube.position.z, 3);
		Frames(50);
		Assert.True(tube.position.z > 140);

		Renderer tower = city.GetComponentsInChildren<Renderer>().First(r => r.name == "Tower");
		// Difficulty drives the tower glow: 15 gives green, 57.5 gives yellow and 100 gives red.
		PlayerDataManager.Instance.CurrentDifficulty = 15;
		Frames(1);
		Assert.Equal(new Color(0, 1, 0, 1), tower.material.GetColor("_GlowColor"));
		PlayerDataManager.Instance.CurrentDifficulty = 57.5f;
		Frames(1);
		Assert.Equal(new Color(1, 1, 0, 1), tower.material.GetColor("_GlowColor"));
		PlayerDataManager.Instance.CurrentDifficulty = 100;
		Frames(1);
		Assert.Equal(new Color(1, 0, 0, 1), tower.material.GetColor("_GlowColor"));

		foreach (AnimationState clip in city.GetComponentInChildren<Animation>()) Assert.Equal(0.5f, clip.speed);
		Assert.True(Profiler.enabled && Profiler.enableBinaryLog);

		Rigidbody tracker = Spawn("TrackerEnemy", new Vector3(3, 3, 0)).rigidbody;
		Rigidbody wanderer = Spawn("RandomWanderEnemy", new Vector3(-3, -3, 0)).rigidbody;
		Seconds(1);
		// The tracker faces along its velocity, and the wanderer's spin speed equals its speed,
		// with 0.5 as the lowest value.
		Assert.True(Vector3.Distance(tracker.transform.rotation * Vector3.forward, tracker.velocity.normalized) < 0.01f);
		Animation spinner = wanderer.GetComponentsInChildren<Animation>().Single();
		Assert.Equal(Mathf.Max(wanderer.velocity.magnitude, 0.5f), spinner["Spin"].speed, 2);

		Press("Quit");
		// Shadows Off switches to forward rendering, and On switches back to deferred lighting,
		// checked here on field 1.
		Choose("Options   >", "Graphics   >", "Shadows  >", "Off");
		Assert.Equal(RenderingPath.Forward, Field(0).FieldCamera.renderingPath);
		Choose("Shadows  >", "On");
		Assert.Equal(RenderingPath.DeferredLighting, Field(1).FieldCamera.renderingPath);
	}
}
