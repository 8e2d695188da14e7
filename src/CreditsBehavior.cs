// Handles credits.

using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class CreditsBehavior : MonoBehaviour
{
	#region Pre-initialized text
	public TextMesh GameTitleBase;
	public TextMesh CopyrightBase;
	public TextMesh PositionTitleBase;
	public TextMesh NameBase;
	public TextMesh CenteredTextBase;
	#endregion
	
	public TextAsset XMLCredits;
	
	/// <summary>
	/// Scroll speed in world units per second; positive values move every entry upward.
	/// </summary>
	public float creditsSpeed = 1;
	
	List<TextMesh> credits;
	
	float nextY = -6.5f;
	
	void Start()
	{
		credits = new List<TextMesh>();
		SpawnCredits();
	}
	
	void Update()
	{
		// Needs at least one spawned text entry. The last one added is the lowest, so once it
		// rises above 6.5 every entry has scrolled past.
		Transform last = credits[credits.Count - 1].transform;
		
		if(Input.anyKey || last.position.y > 6.5f) Application.LoadLevel(1);
		
		foreach(TextMesh tm in credits)
		{
			GameObject go = tm.gameObject;
			Vector3 v = go.transform.position;
			
			// The speed is in units a second, so the scroll does not depend on the frame rate.
			v.y += creditsSpeed * Time.deltaTime;
			
			go.transform.position = v;
		}
	}
	
	/// <summary>
	/// Pairs a text template with the vertical space its entry takes up in the credits column.
	/// </summary>
	struct CreditInfo
	{
		public GameObject textBase;
		public float size;
		
		public CreditInfo (GameObject tb, float sz) { textBase = tb; size = sz; }
	}
	
	void SpawnCredits()
	{
		
		System.IO.StringReader stringReader = new System.IO.StringReader(XMLCredits.text);
			// Read the resulting XML data.
		System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings ();
		settings.IgnoreComments = true;
		settings.IgnoreWhitespace = true;
		
		// Keys are lower case and lookups lowercase the tag name, so tag matching ignores case.
		Dictionary<string, CreditInfo> STCs = new Dictionary<string, CreditInfo>();
		
		STCs.Add("gametitle", new CreditInfo(GameTitleBase.gameObject, 1));
		STCs.Add ("copyright", new CreditInfo(CopyrightBase.gameObject, 0.5f));
		STCs.Add ("positiontitle", new CreditInfo(PositionTitleBase.gameObject, 1f));
		STCs.Add ("name", new CreditInfo(NameBase.gameObject, 1f));
		// The null template makes "space" only push later entries down, without spawning anything.
		STCs.Add ("space", new CreditInfo(null, 1f));
		STCs.Add ("centeredtext", new CreditInfo(CenteredTextBase.gameObject, 1f));
		
		using (XmlReader reader = XmlReader.Create (stringReader, settings))
		{
			// ReadStartElement skips to the content and requires the root element to be named
			// Credits; otherwise the reader throws.
			reader.Read ();
			reader.ReadStartElement ("Credits");
			
			while (reader.IsStartElement ())
			{
				// Check if this command is valid.
				if (!STCs.ContainsKey (reader.Name.ToLower ()))
				{
					Debug.LogError ("Couldn't create credit object '" + reader.Name +  "'");
					// Unknown tags are skipped with their content, so the next entry is read.
					reader.Skip ();
					continue;
				}

				CreditInfo toSpawn = STCs[reader.Name.ToLower()];
				
				if(toSpawn.textBase)
				{
					// The clone is placed at the current nextY. SetActive(true) below shows it
					// even if its template is kept inactive.
					GameObject obj = Instantiate(toSpawn.textBase, new Vector3(0f, nextY, 0f), Quaternion.identity) as GameObject;
					
					TextMesh tm = obj.GetComponent<TextMesh>();
					
					// Reading the content consumes the whole element and leaves the reader on the
					// next sibling, so the loop needs no extra Read here.
					tm.text = reader.ReadElementContentAsString();
					
					tm.name = tm.text;
					
					credits.Add(tm);

					obj.SetActive(true);
				}
				else
				{
					// A single Read steps past the start tag, which for an empty element such as
					// <space/> lands on the next entry.
					reader.Read();
				}
				// Every known entry advances the position, whether or not it spawned text.
				nextY -= toSpawn.size; 

			}
		}
	}
}
