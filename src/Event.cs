/*
 * Base for event screens. Awake sets the screen flags, the timer and the default next screen, and
 * reads the active player's event data; Init then fills the instruction text and the event
 * heading.
 */
using UnityEngine;
using UnityEngine.UI;

public class Event : Screen
{
	protected PropertyTable eventData;
	[SerializeField] Text instructionText;
	[SerializeField] bool hasTimer = true;
	protected string instructions = string.Empty;

	public void Awake()
    {
		hasPlayerTag = true;
		hasEventHeading = true;

		// A limit of zero or less, together with hasTimer, becomes Globals.EVENT_TIME.
		if (screenTimeLimit <= 0 && hasTimer)
			screenTimeLimit = Globals.EVENT_TIME;

		eventData = GameManager.Singleton.GetActivePlayerEventData();
		if (nextScreen == null)
			nextScreen = GameManager.Singleton.eventWaitingScreen;
	}

	public override void Init()
	{
		base.Init();
		if (instructionText)
		{
			if (eventData.Contains("Instructions") || instructions != string.Empty)
			{
				// A non-empty instructions value, set by a subclass before base.Init, wins over
				// the Instructions entry; either text goes through placeholder replacement.
				string text = instructions != string.Empty ? instructions : eventData["Instructions"].AsString;
				instructionText.text = TextUtils.ReplacePlaceholders(text);
			}	 
		}

		if (eventData.Contains("Name"))
		{
			GameManager.Singleton.eventHeadingText.text = eventData["Name"].AsString;
		}
	}
}
