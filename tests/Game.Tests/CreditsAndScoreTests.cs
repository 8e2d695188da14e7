/*
 * Loads the credits scene (level 4) and the score scene (level 3) and runs frames. It checks that
 * the credits roll, skip elements they don't know and return to the main menu (level 1), and that
 * the score screen banks the round score and grants the upgrades it passes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CreditsAndScoreTests : GameTest
{
	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

	[Fact]
	public void TheCreditsRollUpToTheirEndAndReturnToTheMainMenu()
	{
		StartToMainMenu();
		Choose("Credits");
		Assert.Equal(4, Application.loadedLevel);
		TextMesh[] lines = All<TextMesh>();
		Assert.Equal("Split-Field Shooter", lines[0].text);
		float start = lines[0].transform.position.y;
		Seconds(5);
		Assert.Equal(4, Application.loadedLevel);
		// The first line climbs more than ten units in five seconds while level 4 stays up; eight
		// seconds later the main menu is up, so the roll ends between 5 and 13 seconds in.
		Assert.True(lines[0].transform.position.y > start + 10);
		Seconds(8);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void CreditsGoOnPastAnElementTheyDoNotKnow()
	{
		StartToMainMenu();
		Engine.LoadScene(4);
		// Swapped in after LoadScene but before any frame runs, so the credits are built from this
		// XML.
		One<CreditsBehavior>().XMLCredits = new TextAsset("<?xml version=\"1.0\"?><Credits><Name>First</Name><Music>Someone</Music><Name>Last</Name></Credits>");
		Frames(1);
		Assert.True(Logged("Couldn't create credit object 'Music'"));
		Assert.Equal(new[] { "First", "Last" }, All<TextMesh>().Select(t => t.text).ToArray());
	}

	[Fact]
	public void AKeyEndsTheCreditsAtOnce()
	{
		StartToMainMenu();
		Choose("Credits");
		Input.PressAnyKey();
		Frames(2);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void TheScoreScreenTalliesTheRoundGrantsTheUpgradeAndContinuesToTheMainMenu()
	{
		StartToMainMenu();
		PlayerDataManager data = PlayerDataManager.Instance;
		data.PlayerTotalScore = 400;
		data.PlayerScore = 700;
		Engine.LoadScene(3);
		Frames(1);
		Assert.Equal("0000000700", Text("GameScore"));
		Assert.Equal("Next: an extra life", Text("NextUpgradeText"));
		Seconds(3);

		// 400 banked plus 700 from the round gives 1100, padded to fourteen digits where the round
		// score used ten; the announced extra life has been granted (6 lives) and the next goal is
		// 1500.
		Assert.Equal("00000000001100", Text("TotalScore"));
		Assert.Equal(6, data.PlayerTotalLives);
		Assert.Equal("Next: a second field", Text("NextUpgradeText"));
		Assert.Equal("00000000001500", Text("NextUpgradeScore"));
		Assert.InRange(GameObject.Find("ProgressBar").transform.localScale.x, 0.59f, 0.61f);

		Press("MenuEnter");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(1100u, data.PlayerTotalScore);
		Assert.Equal(0u, data.PlayerScore);

		// A second round starts from the banked 1100: 25 more gives 1125, and the round score is
		// cleared again.
		data.PlayerScore = 25;
		Engine.LoadScene(3);
		Seconds(1);
		Assert.Equal("00000000001125", Text("TotalScore"));
		Assert.Equal(0u, data.PlayerScore);
	}

	[Fact]
	public void ContinuingDuringTheTallyBanksTheRestAndGrantsEveryUpgradePassed()
	{
		StartToMainMenu();
		PlayerDataManager data = PlayerDataManager.Instance;
		data.PlayerScore = 3600;
		Engine.LoadScene(3);
		// Three frames into the tally, a press still banks all 3600 and grants both the extra life
		// and the rate-of-fire upgrade that this total passes.
		Frames(3);
		Press("MenuEnter");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(3600u, data.PlayerTotalScore);
		Assert.Equal(6, data.PlayerTotalLives);
		Assert.Equal(0.15f, data.playerStats.rateOfFire);
		Assert.True(Logged("Attempt to set non-existant property 'openscreen'"));
	}
}
