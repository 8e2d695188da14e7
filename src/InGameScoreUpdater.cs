/*
 * Tracks progress toward the next upgrade during play. Ordered score thresholds are loaded from
 * XML, the next upgrade's description and a progress bar are shown, and that upgrade is granted
 * once the banked total plus the current game score reaches its threshold. If the sound-effect
 * prefab loaded, granting runs as a coroutine that dims the background music, spawns the sound,
 * grants the upgrade, waits for the clip and restores the volume. The upgrading flag and
 * upgradeStatus record that sequence. The prefabs are static, so they are loaded once and shared
 * by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class InGameScoreUpdater : MonoBehaviour
{
	#region StaticPrefabs
	/// <summary>
	/// Loaded from Resources in Start only while still null.
	/// </summary>
	static GameObject UpgradeSoundEffectObject;
	static GameObject UpgradeParticles;
	#endregion
	
	public TextMesh upgradeDescription;
	
	public ProgressBar progressBar;
	
	public TextAsset UpgradesTextFile;
	
	List <UpgradeInfo> upgrades;
	
	/// <summary>
	/// Index of the first upgrade not yet earned; equals upgrades.Count once all have been granted.
	/// </summary>
	int nextUpgrade;
	
	bool upgrading;
	
	public float BackgroundMusicFadeTime = 0.5f;
	
	enum UpgradeStatus
	{
		/// <summary>
		/// The background music is currently dimming.
		/// </summary>
		DimmingMusic,
		
		/// <summary>
		/// The special effects and music are starting up.
		/// </summary>
		MusicIntro,
		
		/// <summary>
		/// Music has fully faded up, upgrade being played.
		/// </summary>
		MusicOutro,
		
		/// <summary>
		/// Undimming the background music.
		/// </summary>
		UndimmingMusic,
		
		/// <summary>
		/// Not doing any music dimming. Upgrade may or may not be pending, though.
		/// </summary>
		NotUpgrading
	}
	UpgradeStatus upgradeStatus = UpgradeStatus.NotUpgrading;
	
	public bool IsGivingUpgrade 
	{
		get
		{
			return upgrading;
		}
	}
	
	/// <summary>
	/// Relies on the enum's declaration order: only DimmingMusic and MusicIntro sort before
	/// MusicOutro, so only they count as pending.
	/// </summary>
	public bool UpgradePending
	{
		get
		{
			return (int)upgradeStatus < (int)UpgradeStatus.MusicOutro;
		}
	}
	
	ulong totalScore
	{
		get { return PlayerDataManager.Instance.PlayerTotalScore + PlayerDataManager.Instance.PlayerScore; }
	}
	
	void Start ()
	{
		upgrades = new List<UpgradeInfo>();
		LoadXmlUpgrades();
		
		nextUpgrade = 0;
		// Skips thresholds that are already reached, starting from upgrades[0], so at least one
		// upgrade must be defined. The scan stops at the first threshold above the total, so
		// thresholds are taken to be in ascending order. With thresholds 100, 500 and 2000 and a
		// total of 600, nextUpgrade ends at 2.
		while(upgrades[nextUpgrade].scoreRequired <= totalScore)
		{
			nextUpgrade++;
			if(nextUpgrade == upgrades.Count)
				break;
		}
		
		if(nextUpgrade == upgrades.Count)
		{
			upgradeDescription.text = "No more upgrades.";
			Debug.Log("No more upgrades!");
		}
		else
		{
			upgradeDescription.text = upgrades[nextUpgrade].description;
		}
		
		if(UpgradeParticles == null)
		{
			// Resources.Load yields null when the asset is missing, which makes UpdateScoreBar
			// grant upgrades without the sound sequence.
			UpgradeParticles = (GameObject)Resources.Load("PlayerUpgradeParticles");
		}
		
		if(UpgradeSoundEffectObject == null)
		{
			UpgradeSoundEffectObject = (GameObject)Resources.Load("PlayerUpgradeNoise");
		}
		UpdateScoreBar();
	}
	
	void Update ()
	{
		UpdateScoreBar();
	}
	
	void LoadXmlUpgrades()
	{
		
		System.IO.StringReader stringReader = new System.IO.StringReader(UpgradesTextFile.text);
			// Read the resulting XML data.
		System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings ();
		settings.IgnoreComments = true;
		settings.IgnoreWhitespace = true;
		
		using (XmlReader reader = XmlReader.Create (stringReader, settings))
		{
			reader.Read ();
			// The root must be UpgradeDefinitions. The loop takes consecutive Upgrade elements,
			// matched with case, and ReadEndElement then expects the root's closing tag.
			reader.ReadStartElement ("UpgradeDefinitions");
			
			while (reader.IsStartElement() && reader.Name == "Upgrade")
			{
				UpgradeInfo info = new UpgradeInfo(reader);
				upgrades.Add(info);
			}
			
			reader.ReadEndElement();
		}
	}
	
	void UpdateScoreBar()
	{
		// Don't need to do anything if we're at the last upgrade
		if(nextUpgrade == upgrades.Count) return;
		
		if(nextUpgrade != 0)
			progressBar.startValue = upgrades[nextUpgrade - 1].scoreRequired;
		else
			progressBar.startValue = 0;
		
		progressBar.endValue = upgrades[nextUpgrade].scoreRequired;
		
		// Kept within the bar's end value while a grant is still in progress.
		progressBar.progressValue = Mathf.Clamp(totalScore, 0, progressBar.endValue);
		
		// Reaching the threshold exactly grants the upgrade, as Start counts it earned. The
		// upgrading flag stops a second coroutine from starting while one is running.
		if(!upgrading && totalScore >= upgrades[nextUpgrade].scoreRequired)
		{
			// Without the sound prefab the upgrade is applied at once, in the same frame.
			if(UpgradeSoundEffectObject != null)
				StartCoroutine(GiveUpgradeAndPlaySoundEffect());
			else
				GiveUpgrade();
		}
	}
	
	void GiveUpgrade()
	{
		upgrades[nextUpgrade].ActivateUpgrades();
		nextUpgrade++;
		
		if(nextUpgrade != upgrades.Count)
			upgradeDescription.text = upgrades[nextUpgrade].description;
		else
			upgradeDescription.text = "No more upgrades.";
	}
	
	IEnumerator GiveUpgradeAndPlaySoundEffect()
	{
		// Both are set before any yield, so the UpdateScoreBar calls made each frame do not start
		// a second coroutine meanwhile.
		upgrading = true;
		upgradeStatus = UpgradeStatus.DimmingMusic;
		
		GameObject BGM = GameObject.FindGameObjectWithTag("BGM");
		
		// With no object tagged BGM there is no music to dim, so the upgrade is granted and the
		// state reset immediately.
		if(!BGM)
		{
			GiveUpgrade();
			upgrading = false;
			upgradeStatus = UpgradeStatus.NotUpgrading;
			yield break;
		}
		
		// With music disabled the dimming is skipped and only the grant happens.
		if(PlayerDataManager.Instance.playerSettings.MusicEnabled)
		{
			AudioSource BGMSource = BGM.GetComponent<AudioSource>();
			
			float previousVolume = BGMSource.volume;
			
			float timeLeft = BackgroundMusicFadeTime;
			
			while(timeLeft > 0)
			{
				// Volume moves from its current level toward one eighth of it over
				// BackgroundMusicFadeTime. With a fade time of 0.5 and volume 0.8, after 0.25
				// seconds t is 0.5 and the volume is 0.45.
				BGMSource.volume = Mathf.Lerp(previousVolume, previousVolume / 8f,
					(BackgroundMusicFadeTime - timeLeft) / BackgroundMusicFadeTime);
				timeLeft -= TimeManager.Instance.DeltaTime;
				yield return null;
			}
			
			upgradeStatus = UpgradeStatus.MusicIntro;
			
			// GiveUpgrade runs right after the sound spawns, so the next description appears while
			// the clip plays; the clip's length sets the wait.
			GameObject UpgradeSource = (GameObject)Instantiate(UpgradeSoundEffectObject, new Vector3(-100, 0, 0), Quaternion.identity);
			AudioClip UpgradeSoundEffect = UpgradeSource.audio.clip;
			
			upgradeStatus = UpgradeStatus.MusicOutro;
			
			GiveUpgrade();
			
			yield return new WaitForSeconds(UpgradeSoundEffect.length);
			
			timeLeft = BackgroundMusicFadeTime;
			
			upgradeStatus = UpgradeStatus.UndimmingMusic;
			
			while(timeLeft > 0)
			{
				BGMSource.volume = Mathf.Lerp(previousVolume, previousVolume / 8f,
					timeLeft / BackgroundMusicFadeTime);
				timeLeft -= TimeManager.Instance.DeltaTime;
				yield return null;
			}
			
			// Sets the level exactly, since the last lerp step can stop short of it.
			BGMSource.volume = previousVolume;
		}
		else
		{
			GiveUpgrade();
		}
			
		// Clearing the flag lets the next threshold trigger from UpdateScoreBar.
		upgrading = false;
		
		upgradeStatus = UpgradeStatus.NotUpgrading;
	}
	
	/// <summary>
	/// One Upgrade element: its score threshold, its description text and the effects applied
	/// together when it is earned.
	/// </summary>
	public class UpgradeInfo
	{
		public ulong scoreRequired;
		public string description;
		
		/// <summary>
		/// Consumes the whole Upgrade element and leaves the reader after its end tag. Child names
		/// are lowercased before matching; unknown children are logged and consumed.
		/// </summary>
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
				case "openscreen":
					upgrades.Add(new OpenScreenUpgrade());
					// openscreen carries no value, so one Read steps past its start tag.
					reader.Read();
					break;
				default:
					Debug.LogWarning("Attempt to set non-existant property '" + name + "' to value '" + reader.ReadElementContentAsString() + "'");
					break;
				}
			}
			
			reader.ReadEndElement();
		}
		
		public delegate void OnShipUpgrade();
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
				// Adds to the lives left rather than replacing them; the other effects overwrite
				// their stat outright.
				PlayerDataManager.Instance.PlayerLivesLeft += newAmount;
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
		public class OpenScreenUpgrade : Upgrade
		{
			public OpenScreenUpgrade()
			{
				
			}
			
			public override void ActivateUpgrade()
			{
				ScreenManager.Instance.OpenGameField();
			}
		}
		/// <summary>
		/// Applies the effects in the order they were listed in the XML.
		/// </summary>
		public void ActivateUpgrades()
		{
			foreach(Upgrade u in upgrades)
				u.ActivateUpgrade();
		}
	}
}
