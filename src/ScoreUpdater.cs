/*
 * End-of-game tally. The game score moves into the banked total over several frames, first in
 * growing steps and then in shrinking ones, and the text and progress bar are refreshed after each
 * step. UpdateScoreBar sets the upgrading flag when a threshold is crossed, the GiveUpgrade
 * coroutine applies that upgrade one frame later, and the tally waits on the flag meanwhile.
 * QuickFinish stops all of this, moves the remainder at once, applies every upgrade now due and
 * refills lives. Upgrade definitions use the same XML layout, parsed by private nested classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class ScoreUpdater : MonoBehaviour
{
	
	public TextMesh TotalScore;
	public TextMesh GameScore;
	public TextMesh NextUpgradeScore;
	public TextMesh NextUpgradeText;
	
	public GUIStyle style;
	
	public ProgressBar progressBar;
	
	/// <summary>
	/// The game score as it was at Start, still shown while PlayerScore counts down.
	/// </summary>
	uint startingScore;
	
	public TextAsset UpgradesTextFile;
	
	List <UpgradeInfo> upgrades;
	
	int nextUpgrade;
	
	bool upgrading;
	
	void Start ()
	{
		startingScore = PlayerDataManager.Instance.PlayerScore;
		
		upgrades = new List<UpgradeInfo>();
		LoadXmlUpgrades();
		
		upgrading = false;
		
		nextUpgrade = 0;
		// Compares against the banked total only, since the game score has not been moved yet; at
		// least one upgrade must be defined.
		while(upgrades[nextUpgrade].scoreRequired <= PlayerDataManager.Instance.PlayerTotalScore)
		{
			nextUpgrade++;
			if(nextUpgrade == upgrades.Count)
				break;
		}
		if(nextUpgrade == upgrades.Count)
			Debug.Log("No more upgrades!");
		
		UpdateScoreStrings();
		UpdateScoreBar();
		StartCoroutine(UpdateScores());
	}
	
	IEnumerator UpdateScores()
	{
		uint updateAmount = 1;
		// Integer half of the game score, so a score of 25 gives 12.
		uint halfway = PlayerDataManager.Instance.PlayerScore / 2;
		
		PlayerDataManager manager = PlayerDataManager.Instance;
		
		// With nothing to tally the coroutine ends at once.
		if(manager.PlayerScore == 0)
			yield break;
		
		// A step can overshoot halfway, but it never takes more than is left, so PlayerScore (an
		// unsigned value) never wraps below zero. Example: score 100, halfway 50; steps of 1, 11
		// and 21 leave 67, then 31 leaves 36; score 25 moves 1 and 11, then the 13 left.
		while(manager.PlayerScore > halfway)
		{
			if(updateAmount > manager.PlayerScore) updateAmount = manager.PlayerScore;
			manager.PlayerScore -= updateAmount;
			manager.PlayerTotalScore += updateAmount;
			
			updateAmount += 10;
			
			UpdateScoreStrings();
			UpdateScoreBar();
			
			// Holds the tally until GiveUpgrade has advanced nextUpgrade, so the next step checks
			// the following threshold.
			while(upgrading)
				yield return null;
			
			yield return null;
		}
		
		while(manager.PlayerScore > 0)
		{
			// A remainder smaller than the step moves in full and ends the tally.
			if(manager.PlayerScore < updateAmount)
			{
				manager.PlayerTotalScore += manager.PlayerScore;
				manager.PlayerScore = 0;
				
				UpdateScoreStrings();
				UpdateScoreBar();
				
				break;
			}
			
			manager.PlayerScore -= updateAmount;
			manager.PlayerTotalScore += updateAmount;
			
			// The step shrinks by 10 but never below 1: from 41 it goes 31, 21, 11, then 1 from
			// then on.
			if(updateAmount <= 10) updateAmount = 1;
			else updateAmount -= 10;
			
			UpdateScoreStrings();
			UpdateScoreBar();
			
			while(upgrading)
				yield return null;
			
			yield return null;
		}
	}
	
	void UpdateScoreStrings()
	{
		// set the score text to display the right score
		TotalScore.text = PlayerDataManager.Instance.PlayerTotalScore.ToString("00000000000000");
		// Fixed-width, zero-padded text: 1234 is shown as 0000001234.
		GameScore.text = startingScore.ToString("0000000000");
		
		if(nextUpgrade != upgrades.Count)
		{
			NextUpgradeScore.text = upgrades[nextUpgrade].scoreRequired.ToString("00000000000000");
			NextUpgradeText.text = upgrades[nextUpgrade].description;
		}
		else
		{
			// Once every upgrade is earned, the threshold slot shows this message and the
			// description is cleared.
			NextUpgradeScore.text = "No more upgrades.";
			NextUpgradeText.text = string.Empty;
		}
	}
		
	
	public void QuickFinish()
	{
		// Stops the tally and any pending GiveUpgrade, whose upgrade the loop below then applies,
		// so none is applied twice.
		StopAllCoroutines();
		
		PlayerDataManager.Instance.PlayerTotalScore += PlayerDataManager.Instance.PlayerScore;
		
		PlayerDataManager.Instance.PlayerScore = 0;
		
		// Applies every upgrade whose threshold the new total covers, in order.
		while(nextUpgrade != upgrades.Count && PlayerDataManager.Instance.PlayerTotalScore >= upgrades[nextUpgrade].scoreRequired)
		{
			upgrades[nextUpgrade].ActivateUpgrades();
			nextUpgrade++;
		}
		// Refilled after the upgrades, so new total lives are given too.
		PlayerDataManager.Instance.PlayerLivesLeft = PlayerDataManager.Instance.PlayerTotalLives;
	}
	
	private void LoadXmlUpgrades()
	{
		System.IO.StringReader stringReader = new System.IO.StringReader(UpgradesTextFile.text);
			// Read the resulting XML data.
		System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings ();
		settings.IgnoreComments = true;
		settings.IgnoreWhitespace = true;
		
		using (XmlReader reader = XmlReader.Create (stringReader, settings))
		{
			reader.Read ();
			reader.ReadStartElement ("UpgradeDefinitions");
			
			while (reader.IsStartElement() && reader.Name == "Upgrade")
			{
				UpgradeInfo info = new UpgradeInfo(reader);
				upgrades.Add(info);
			}
			
			reader.ReadEndElement();
		}
	}
	
	private void UpdateScoreBar()
	{
		// Don't need to do anything if we're at the last upgrade
		if(nextUpgrade == upgrades.Count) return;

		if(nextUpgrade != 0)
			progressBar.startValue = upgrades[nextUpgrade - 1].scoreRequired;
		else
			progressBar.startValue = 0;
		
		progressBar.endValue = upgrades[nextUpgrade].scoreRequired;
		
		progressBar.progressValue = PlayerDataManager.Instance.PlayerTotalScore;
		
		// The flag is set before the coroutine starts, and UpdateScores waits on it.
		if(PlayerDataManager.Instance.PlayerTotalScore >= upgrades[nextUpgrade].scoreRequired)
		{
			upgrading = true;
			StartCoroutine(GiveUpgrade());
		}
	}
	
	private IEnumerator GiveUpgrade()
	{
		// Waits one frame before applying the upgrade and advancing the index.
		yield return null;
		
		upgrades[nextUpgrade].ActivateUpgrades();
		nextUpgrade++;
		
		upgrading = false;
	}
	
	/// <summary>
	/// Parses the same Upgrade elements; tags not listed here, openscreen among them, are logged
	/// and consumed.
	/// </summary>
	private class UpgradeInfo
	{
		public ulong scoreRequired;
		public string description;
		
		public UpgradeInfo(XmlReader reader)
		{
			description = "Upgrade text hasn't been set.";
			upgrades = new List<Upgrade>();
			reader.ReadStartElement("Upgrade");
			
			while (reader.IsStartElement())
			{
				string name = reader.Name.ToLower();
				switch(name)
				{
				case "score":
					scoreRequired = (ulong)reader.ReadElementContentAsLong();
					break;
				case "description":
					description = reader.ReadElementContentAsString();
					break;
				case "lives":
					upgrades.Add(new LivesUpgrade(reader.ReadElementContentAsInt()));
					break;
				case "rateoffire":
					upgrades.Add(new RateOfFireUpgrade(reader.ReadElementContentAsFloat()));
					break;
				case "spread":
					upgrades.Add(new SpreadUpgrade(reader.ReadElementContentAsFloat()));
					break;
				case "bulletlifetime":
					upgrades.Add(new BulletLifetimeUpgrade(reader.ReadElementContentAsFloat()));
					break;
				default:
					Debug.LogWarning("Attempt to set non-existant property '" + name + "' to value '" + reader.ReadElementContentAsString() + "'");
					break;
				}
			}
			
			reader.ReadEndElement();
		}
		
		// Upgrades
		List<Upgrade> upgrades;
		public abstract class Upgrade
		{
			public abstract void ActivateUpgrade();
		}
		public class LivesUpgrade : Upgrade
		{
			private int newAmount;
			
			public LivesUpgrade(int NewAmountOfLives)
			{
				newAmount = NewAmountOfLives;
			}
			
			public override void ActivateUpgrade()
			{
				// Raises the total lives, which QuickFinish copies into the lives left.
				PlayerDataManager.Instance.PlayerTotalLives += newAmount;
			}
		}
		public class RateOfFireUpgrade : Upgrade
		{
			private float newRateOfFire;
			
			public RateOfFireUpgrade(float NewRateOfFire)
			{
				newRateOfFire = NewRateOfFire;
			}
			
			public override void ActivateUpgrade()
			{
				// Overwrites the stat with the configured value instead of adding to it.
				PlayerDataManager.Instance.playerStats.rateOfFire = newRateOfFire;
			}
		}
		public class SpreadUpgrade : Upgrade
		{
			private float newSpread;
			
			public SpreadUpgrade(float NewSpread)
			{
				newSpread = NewSpread;
			}
			
			public override void ActivateUpgrade()
			{
				PlayerDataManager.Instance.playerStats.weaponSpread = newSpread;
			}
		}
		public class BulletLifetimeUpgrade : Upgrade
		{
			private float newLifetime;
			
			public BulletLifetimeUpgrade(float NewLifetime)
			{
				newLifetime = NewLifetime;
			}
			
			public override void ActivateUpgrade()
			{
				PlayerDataManager.Instance.playerStats.bulletLifetime = newLifetime;
			}
		}
		
		public void ActivateUpgrades()
		{
			foreach(Upgrade u in upgrades)
				u.ActivateUpgrade();
		}
	}
}
