/*
 * Loads scene 0 through the GameTest harness, checks that the logo is mid-fade at 3.2 seconds, and
 * checks that scene 1 opens, by itself or after a key press, with the main menu's items and
 * default selection.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheLogoFadesAndTheMainMenuOpensWithPlayGameSelected()
	{
		Engine.LoadScene(0);
		Frames(10);
		Renderer logo = One<DPLogo>().renderer;
		Seconds(3.2f);
		// After 3.2 seconds the alpha must lie strictly between the ends, so the logo is neither
		// fully shown nor gone.
		Assert.InRange(logo.material.GetFloat("_Alpha"), 0.01f, 0.99f);
		Seconds(1);

		Assert.Equal(1, Application.loadedLevel);
		GameMenu menu = TopMenu();
		Assert.Equal("Synchronicity", menu.MenuName);
		Assert.Equal(new[] { "Play Game", "How To Play", "Options   >", "Credits" }, Labels(menu));
		Assert.Equal("Play Game", Selected(menu));
	}

	[Fact]
	public void AKeyCutsTheLogoShort()
	{
		Engine.LoadScene(0);
		Frames(10);
		Input.PressAnyKey();
		Seconds(1.2f);
		Assert.Equal(1, Application.loadedLevel);
	}
}
