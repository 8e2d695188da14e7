/*
 * Drives the main menu and its option submenus with simulated key presses, clicks and the scroll
 * axis. It then checks what each choice sets: screen mode and resolution, quality settings, player
 * settings, handicaps and saved data. Choose finds each label in the menu on top and presses down
 * until that item is active, so a label list walks nested menus in order. The save tests keep
 * SaveFolder across Engine.Reset, so a second start reads what the first one wrote.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Projects the item's mesh through the camera tagged UICamera into screen coordinates, so
	/// Click lands on it as a mouse would.
	/// </summary>
	static Vector3 OnScreen(GameMenuItem item)
	{
		Camera ui = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		return ui.WorldToScreenPoint(item.GetComponentInChildren<MeshFilter>().transform.position);
	}

	[Fact]
	public void TheMainMenuMovesChoosesByClickAndQuits()
	{
		StartToMainMenu();
		Press("MenuDown");
		Assert.Equal("How To Play", Selected(TopMenu()));

		// Index 2 is the third item. The first click only selects it, and the second click, made
		// 60 frames later, opens the Options menu.
		GameMenuItem options = Items(TopMenu())[2];
		Click(OnScreen(options));
		Assert.Equal("Options   >", Selected(TopMenu()));
		Frames(60);
		Click(OnScreen(options));
		Assert.Equal("Options", TopMenu().MenuName);

		// The first Quit backs out of Options to the main menu, named Synchronicity; only a Quit
		// from the main menu asks the engine to quit.
		Press("Quit");
		Assert.Equal("Synchronicity", TopMenu().MenuName);
		Assert.False(Engine.QuitRequested);
		Press("Quit");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void KeysWrapAroundTheMenuButTheScrollWheelStopsAtItsEnds()
	{
		StartToMainMenu();
		// From Play Game, the first item, Up wraps to the last item, Credits, and Down wraps back.
		Press("MenuUp");
		Assert.Equal("Credits", Selected(TopMenu()));
		Press("MenuDown");
		Assert.Equal("Play Game", Selected(TopMenu()));

		// A positive scroll at the top leaves Play Game selected, and ten frames of negative
		// scroll end on Credits without wrapping. The axis is zeroed with one frame to spare
		// before each check.
		Input.SetAxis("MenuScroll", 1);
		Frames(3);
		Input.SetAxis("MenuScroll", 0);
		Frames(1);
		Assert.Equal("Play Game", Selected(TopMenu()));
		Input.SetAxis("MenuScroll", -1);
		Frames(10);
		Input.SetAxis("MenuScroll", 0);
		Frames(1);
		Assert.Equal("Credits", Selected(TopMenu()));
	}

	[Fact]
	public void HowToPlayHidesTheHintsUntilAKeyOrAClickClosesIt()
	{
		StartToMainMenu();
		// Kept from before How To Play opens, so its activeSelf can still be checked after the
		// menu hides it.
		GameObject hint = GameObject.FindGameObjectWithTag("ToBeRemovedOnHTP");
		Choose("How To Play");
		Assert.False(hint.activeSelf);
		GameObject display = GameObject.Find("HowToPlayObject(Clone)");
		Assert.Equal("MenuItemViewer", display.transform.parent.name);

		Input.PressAnyKey();
		Frames(3);
		Assert.True(hint.activeSelf);
		// Object's bool conversion: false once the How To Play display has been destroyed.
		Assert.False(display);
		Assert.Equal("Synchronicity", TopMenu().MenuName);

		Choose("How To Play");
		Assert.False(hint.activeSelf);
		// A click away from the menu items closes How To Play just as a key does.
		Click(new Vector3(10, 10, 0));
		Assert.True(hint.activeSelf);
		Assert.Equal("Synchronicity", TopMenu().MenuName);
	}

	[Fact]
	public void GraphicsOptionsSetTheScreenShadowsAntiAliasingAndTextures()
	{
		StartToMainMenu();
		Choose("Options   >", "Graphics   >", "Fullscreen  >", "On");
		Assert.True(Screen.fullScreen);

		Choose("Resolution >");
		// The list opens with 1280 x 720 selected, and picking 1024 x 768 leaves full screen on.
		Assert.Equal(new[] { "800 x 600", "1024 x 768", "1280 x 720", "1920 x 1080", "Cancel" }, Labels(TopMenu()));
		Assert.Equal("1280 x 720", Selected(TopMenu()));
		Choose("1024 x 768");
		Assert.Equal(1024, Screen.width);
		Assert.Equal(768, Screen.height);
		Assert.True(Screen.fullScreen);

		Choose("Shadows  >", "Off");
		Assert.False(PlayerDataManager.Instance.playerSettings.UseDeferred);
		Choose("Anti Aliasing   >", "Off");
		Assert.Equal(0, QualitySettings.antiAliasing);
		Choose("Textures   >", "Low Quality");
		// A texture limit of 1 drops every texture by one mipmap level. After each leaf choice the
		// Graphics menu is back on top.
		Assert.Equal(1, QualitySettings.masterTextureLimit);
		Assert.Equal("Graphics", TopMenu().MenuName);
		Choose("Back");
		Assert.Equal("Options", TopMenu().MenuName);
	}

	[Fact]
	public void ShadowsChangedAfterAGameHasBeenLeftCloseTheirMenuAndSetTheNextGamesFieldCamera()
	{
		StartGame();
		Press("Quit");
		Choose("Main Menu", "Yes");
		Seconds(5);
		Assert.Equal(1, Application.loadedLevel);
		Choose("Options   >", "Graphics   >", "Shadows  >", "Off");
		Assert.Equal("Graphics", TopMenu().MenuName);
		Choose("Back", "Back", "Play Game");
		Frames(2);
		Assert.Equal(RenderingPath.Forward, Field(0).FieldCamera.renderingPath);
	}

	[Fact]
	public void SensitivityAndSoundOptionsSetTheirSettings()
	{
		StartToMainMenu();
		PlayerDataManager.Settings settings = PlayerDataManager.Instance.playerSettings;
		Choose("Options   >", "Mouse Sensitivity   >");
		// Level 3 is preselected. Level 1 maps to 0.25, and the aim check below shows that a full
		// shoot axis of 1 gives an aiming vector of 0.25.
		Assert.Equal("3", Selected(TopMenu()));
		Choose("1 - Low");
		Assert.Equal(1, settings.MouseSensitivity);
		Assert.Equal(0.25f, settings.MouseSensitivityFloat);

		Choose("Sound   >", "Music  >", "Off");
		Assert.False(settings.MusicEnabled);
		Choose("Sound Effects  >", "Off");
		Assert.False(settings.SoundEffectsEnabled);
		Assert.Equal("Sound", TopMenu().MenuName);

		Choose("Back", "Back", "Play Game");
		Frames(2);
		Input.SetAxis("ShootHorizontal", 1);
		Frames(1);
		Assert.True(InputManager.Instance.AimingVector == new Vector3(0.25f, 0, 0));
	}

	[Fact]
	public void GameplayOptionsSetTheHandicapsAndResetTheSaveOnlyAfterTwoConfirmations()
	{
		StartToMainMenu();
		PlayerDataManager data = PlayerDataManager.Instance;
		Choose("Options   >", "Gameplay   >", "Slow-Mo   >", "Off");
		Assert.False(data.playerHandicaps.SlowMotion);
		Choose("Screen Zoom   >", "Off");
		Assert.False(data.playerHandicaps.Zoom);

		data.PlayerTotalScore = 5000;
		data.PersistantDifficulty = 40;
		// The reset needs two Yes answers in a row: a No at the second question returns to
		// Gameplay with the 5000 kept, and the second Yes clears the score and puts the difficulty
		// back to 15.
		Choose("Reset Save Data   >");
		Assert.StartsWith("Are you sure?", TopMenu().MenuText);
		Choose("Yes");
		Assert.Equal("Are you REALLY sure?", TopMenu().MenuText);
		Choose("No");
		Assert.Equal("Gameplay", TopMenu().MenuName);
		Assert.Equal(5000u, data.PlayerTotalScore);

		Choose("Reset Save Data   >", "Yes");
		Assert.Equal(5000u, data.PlayerTotalScore);
		Choose("Yes");
		Assert.Equal(0u, data.PlayerTotalScore);
		Assert.Equal(15f, data.PersistantDifficulty);
	}

	[Fact]
	public void TheSaveFileKeepsTheSettingsAndDifficultyForTheNextStart()
	{
		StartToMainMenu();
		PlayerDataManager.Instance.PersistantDifficulty = 33;
		Choose("Options   >", "Sound   >", "Music  >", "Off");
		// Loading the main menu again leaves the changed settings in the save file for the next
		// start.
		Engine.LoadScene(1);
		Frames(2);

		Engine.Reset();
		// Set again after Engine.Reset, as the test constructor does, so the fresh start reads the
		// same folder.
		Application.persistentDataPath = SaveFolder;
		StartToMainMenu();
		Assert.False(PlayerDataManager.Instance.playerSettings.MusicEnabled);
		Assert.Equal(33f, PlayerDataManager.Instance.PersistantDifficulty);
	}

	[Fact]
	public void ASaveFileWithAWrongHeaderIsReportedAndTheDefaultsStay()
	{
		// A file that does not start with the expected header is reported, and the loaded values
		// stay at their defaults: music on, difficulty 15.
		File.WriteAllText(Path.Combine(SaveFolder, "SavedGame.dat"), "NOTASAVE0\u0001\u0002");
		StartToMainMenu();
		Assert.True(Logged("Incorrect header format"));
		Assert.True(PlayerDataManager.Instance.playerSettings.MusicEnabled);
		Assert.Equal(15f, PlayerDataManager.Instance.PersistantDifficulty);
	}

	[Fact]
	public void ResetSaveDataIsUnavailableOutsideTheMainMenu()
	{
		StartGame();
		PlayerDataManager.Instance.PlayerTotalScore = 5000;
		Press("Quit");
		Choose("Options   >", "Gameplay   >");
		GameMenuItem reset = Items(TopMenu()).Single(i => i.MenuItemText == "Reset Save Data   >");
		// Outside the main menu the reset item shows the Unavailable material, and choosing it
		// leaves Gameplay on top with the score unchanged.
		Assert.Contains(reset.GetComponentsInChildren<Renderer>(), r => r.name == "Model" && r.sharedMaterial.name == "Unavailable");
		Choose("Reset Save Data   >");
		Frames(2);
		Assert.Equal("Gameplay", TopMenu().MenuName);
		Assert.Equal(5000u, PlayerDataManager.Instance.PlayerTotalScore);
	}
}
