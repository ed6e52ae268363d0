/*
 * Runs the main menu as a vertical list of TabButtons. Up and Down move a clamped selection that
 * is shown by each button's pip. Confirm fires the chosen button's Select event and, for some
 * indices, switches to level select, opens a link, changes game state or quits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabGroup : MonoBehaviour
{
	public List<TabButton>		TabButtons;
	public List<GameObject>		ObjectsToSwap;
	public TabButton		SelectedTab;

	public GameObject LevelSelect, MainMenu;

	public AudioClip MenuSelect, MenuConfirm;

	int				CurrentSelection;

	void	Start()
	{
		UpdateMenuSelection();
	}

	void	Update()
	{
		if (InputControl.Up())
		{
			Audio.Init.PlaySound(MenuSelect);

			--CurrentSelection;
			UpdateMenuSelection();
		}

		if (InputControl.Down())
		{
			Audio.Init.PlaySound(MenuSelect);

			++CurrentSelection;
			UpdateMenuSelection();
		}

		if (InputControl.Confirm())
		{
			TabButtons[CurrentSelection].Select();
			Audio.Init.PlaySound(MenuConfirm);

			// Every index fires its tab's Select event first; an index without a case does nothing
			// more.
			switch (CurrentSelection)
			{
				case 0:		// Play
					LevelSelect.SetActive(true);
					MainMenu.SetActive(false);
					break;
				case 4:		// Discord
					Application.OpenURL("https://discord.gg/exampleInvite");
					break;
				case 5:		// Credits
					// Here the current state is dequeued before the credits state is queued.
					GameStateManager.Dequeue();
					GameStateManager.Enqueue(GameStateManager.GameStates.GameCredits);
					break;
				case 6:		// Quit
					Application.Quit();
					break;
			}
		}
	}

	void	UpdateMenuSelection()
	{
		// Clamp it
		CurrentSelection = Mathf.Clamp(CurrentSelection, 0, TabButtons.Count - 1);

		for (int p = 0; p < TabButtons.Count; ++p)
			TabButtons[p].Pip.SetActive(p == CurrentSelection);
	}

	void	ShowPage(TabButton _target)
	{
		foreach (TabButton button in TabButtons)
		{
			button.Page.SetActive(_target == button);
		}
	}
}
