/*
 * Offers the active player the choice to defect to the other faction or to stay. Init picks the
 * instruction text by Loyal status and faction, wires both buttons to SelectButton and starts on a
 * random choice. Continue switches the faction only for a non-Loyal player whose selection is
 * defect, and tags them by their former faction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Defect : Event
{
	[SerializeField] GameObject defectButton;
	[SerializeField] GameObject stayButton;
	[SerializeField] GameObject thebuttons;
	[SerializeField] GameObject Image;
	[SerializeField] Material selectedBlockMaterial;
	[SerializeField] Material selectedTextMaterial;
	[SerializeField] Material unselectedBlockMaterial;
	[SerializeField] Material unselectedTextMaterial;

	bool defect;
	List<GameObject> buttons = new List<GameObject>();

	public override void Init()
	{
		// Loyal players get their own text, the choice buttons are hidden and the image is shown;
		// a random selection is still made below, but Continue ignores it for them.
		if (GameManager.Singleton.activePlayer.HasStatusEffect("Loyal"))
		{
			instructions = eventData["InstructionsLoyalist"].AsString;
			thebuttons.SetActive(false);
			Image.SetActive(true);
		}
		else if (GameManager.Singleton.activePlayer.playerFaction == Faction.Red)
		{
			instructions = eventData["InstructionsRED"].AsString;
		}
		else
		{
			instructions = eventData["InstructionsBLUE"].AsString;
		}

		buttons.Add(defectButton);
		buttons.Add(stayButton);

		defectButton.GetComponentInChildren<Button>().onClick.AddListener(() => {
			SelectButton(defectButton);
		});

		stayButton.GetComponentInChildren<Button>().onClick.AddListener(() => {
			SelectButton(stayButton);
		});

		if (Random.value > 0.5f)
		{
			SelectButton(defectButton);
			defect = true;
		}
		else
		{
			SelectButton(stayButton);
			defect = false;
		}

		LayoutRebuilder.ForceRebuildLayoutImmediate(defectButton.transform.parent as RectTransform);

		base.Init();
	}

	void SelectButton(GameObject selectedButton)
	{
		foreach (GameObject button in buttons)
		{
			button.transform.Find("Block").GetComponent<Image>().material = unselectedBlockMaterial;
			button.GetComponentInChildren<Text>().material = unselectedTextMaterial;
		}

		selectedButton.transform.Find("Block").GetComponent<Image>().material = selectedBlockMaterial;
		selectedButton.GetComponentInChildren<Text>().material = selectedTextMaterial;

		// defect mirrors the highlighted button, so the last click decides what Continue applies.
		defect = selectedButton == defectButton;
	}

	public override void Continue()
	{
		if (defect && !GameManager.Singleton.activePlayer.HasStatusEffect("Loyal"))
		{
		
			if (GameManager.Singleton.activePlayer.playerFaction == Faction.Red)
			{
				GameManager.Singleton.activePlayer.AddStatusEffect("RedDefector");
				GameManager.Singleton.activePlayer.SetFaction(Faction.Blue);
				// A Red defector gets an extra win condition that holds only while no recorded
				// vote against this player came from a player who is Red at check time. For
				// example, one vote for them from a Red voter makes it false, while votes from
				// Blue voters leave it true.
				GameManager.Singleton.activePlayer.AddWinCondition((Player player) => {
					return GameManager.Singleton.Votes.All((GameManager.Vote vote) => vote.forPlayer != player || !(vote.fromPlayer.playerFaction == Faction.Red));
				});
			}
			else
			{
				// Blue defectors get no extra win condition, only the status and the switch to
				// Red.
				GameManager.Singleton.activePlayer.AddStatusEffect("BlueDefector");
				GameManager.Singleton.activePlayer.SetFaction(Faction.Red);
			}
		}
		base.Continue();
	}
}
