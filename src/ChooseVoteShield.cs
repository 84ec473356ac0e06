/*
 * Lets the active player choose between voting against themselves and shielding themselves from
 * votes. Init starts on a random option and moves that button to the top of the layout. Button
 * clicks change the choice through SelectButton, which keeps the highlight and the shield flag in
 * step, and Continue applies whatever is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseVoteShield : Event
{
	[SerializeField] GameObject voteButton;
	[SerializeField] GameObject shieldButton;
	[SerializeField] Material selectedBlockMaterial;
	[SerializeField] Material selectedTextMaterial;
	[SerializeField] Material unselectedBlockMaterial;
	[SerializeField] Material unselectedTextMaterial;

	bool shield;
	List<GameObject> buttons = new List<GameObject>();

	public override void Init()
	{
		buttons.Add(voteButton);
		buttons.Add(shieldButton);

		voteButton.GetComponentInChildren<Button>().onClick.AddListener(() => {
			SelectButton(voteButton);
		});

		shieldButton.GetComponentInChildren<Button>().onClick.AddListener(() => {
			SelectButton(shieldButton);
		});

		if (Random.value > 0.5f)
		{
			voteButton.transform.SetAsFirstSibling();
			SelectButton(voteButton);
			shield = false;
		}
		else
		{
			shieldButton.transform.SetAsFirstSibling();
			SelectButton(shieldButton);
			shield = true;
		}

		// Rebuilds the parent layout at once so the reordered buttons are placed before the screen
		// shows.
		LayoutRebuilder.ForceRebuildLayoutImmediate(voteButton.transform.parent as RectTransform);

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

		// The flag follows the highlighted button, so a click overrides the random start.
		shield = selectedButton == shieldButton;
	}

	public override void Continue()
	{
		if (shield)
			GameManager.Singleton.activePlayer.ProtectFromVote();
		else
			GameManager.Singleton.VoteForPlayer(GameManager.Singleton.activePlayer);

		base.Continue();
	}
}
