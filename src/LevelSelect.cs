/*
 * Drives the level-select map: a bus cursor sits on the current LevelSelectNode, and directional
 * input follows that node's neighbour links, updating the level label, the completion frames and
 * the saved current-node name. Confirming a node with LevelData queues the game-init state. The
 * tutorial and Death HQ nodes instead open paged overlays, during which Update routes input to
 * page turning rather than map movement. MoveSelection keeps the current node's parent page active
 * and turns off the page it leaves.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour
{
	public static LevelSelect Init; // static instance

	public GameObject	BusCursor;

	public LevelSelectNode	CurrentNode;

	public GameObject	MainMenu, LevelSelectMenu;
	public GameObject	CompleteFrame, GoldFrame;

	public Text LevelName;

	public GameObject TutorialReturnPrompt;

	public GameObject[] TutorialPages;
	public GameObject[] SecondTutorialPages;
	public GameObject[] DeathHQPages;

	public GameObject ProgressCount;

	/// <summary>
	/// Page array of the overlay most recently opened by DisplayTutorialPage; HideTutorial turns
	/// those pages off.
	/// </summary>
	GameObject[]	CurrentTutorial;

	public GameObject[] MapPages;

	public AudioClip MenuSelect, MenuConfirm;

	public Achievement ReadTutorial;
	public Achievement DeathInc;

	int		TutorialPage;

	/// <summary>
	/// BusIsUp is the cursor's bob phase, TutorialActive switches Update to overlay input, and
	/// EndScreenActive blocks page turning on the Death HQ screen.
	/// </summary>
	bool		BusIsUp, TutorialActive, EndScreenActive;

	void Awake()	{ Init = this; }

	// Use this for initialization
	void Start ()
	{
		// Resumes from the node name stored in the save, falling back to the tutorial node;
		// GameStats must already exist here.
		if (GameControl.GameSave.GameStats.CurrentNode != "")
		{
			SetNodeByString(GameControl.GameSave.GameStats.CurrentNode);
		}
		else
		{
			SetNodeByString("Level_Tutorial");
		}

		// Passing the current node moves nothing but re-activates its page, which SetNodeByString
		// left off, and fills in the label and frames.
		MoveSelection(CurrentNode);
		TutorialReturnPrompt.SetActive(false);
	}

	public void	RefreshMenu()
	{
		MoveSelection(CurrentNode);
	}

	void OnEnable()
	{
		// Unity stops coroutines when the object is disabled, so the bob restarts on every enable.
		StartCoroutine(AnimateCursor());
	}

	// Update is called once per frame
	void Update ()
	{
		if (TutorialActive)
		{
			// From page 0, Left asks for -1, which DisplayTutorialPage clamps back to 0.
			if (InputControl.Left() && !EndScreenActive)	DisplayTutorialPage(CurrentTutorial, --TutorialPage);
			if (InputControl.Right() && !EndScreenActive)	DisplayTutorialPage(CurrentTutorial, ++TutorialPage);
			if (InputControl.Cancel())			HideTutorial();
		}
		else
		{
			// A missing neighbour is null, which MoveSelection treats as no move.
			if (InputControl.Up()) MoveSelection(CurrentNode.North);
			if (InputControl.Left()) MoveSelection(CurrentNode.West);
			if (InputControl.Down()) MoveSelection(CurrentNode.South);
			if (InputControl.Right()) MoveSelection(CurrentNode.East);
			if (InputControl.Confirm()) ConfirmSelection();
			if (InputControl.Cancel()) ReturnToMenu();
		}
	}

	void MoveSelection(LevelSelectNode _node)
	{
		GameObject lastPage = null;
		CurrentNode.transform.parent.gameObject.SetActive(true);

		if (_node != null)
		{
			// When crossing to a node on another map page, the new page is turned on now and the
			// old one off only after the cursor has moved.
			if (CurrentNode.transform.parent != _node.transform.parent)
			{
				lastPage = CurrentNode.transform.parent.gameObject;
				_node.transform.parent.gameObject.SetActive(true);
			}

			CurrentNode	= _node;
			BusCursor.transform.position = _node.transform.position;

			Audio.Init.PlaySound(MenuSelect);

			if (lastPage != null)
			{
				lastPage.SetActive(false);
			}
		}

		// LevelNumber is one-based, so level 3 reads PrefLevelProgress[2]; "1" there shows the
		// complete frame, "2" the gold frame, and anything else neither.
		if (CurrentNode.Level)
		{
			LevelName.text = CurrentNode.Level.LevelNumber + ": " + CurrentNode.Level.LevelName;
			CompleteFrame.SetActive(GameControl.Init.PrefLevelProgress[CurrentNode.Level.LevelNumber - 1] == "1");
			GoldFrame.SetActive(GameControl.Init.PrefLevelProgress[CurrentNode.Level.LevelNumber - 1] == "2");
			GameControl.GameSave.GameStats.CurrentNode = CurrentNode.name;
		}
		else
		{
			// Nodes without LevelData are recognised by GameObject name; other names keep the
			// previous label text.
			switch (CurrentNode.name)
			{
				case "Level_Tutorial":		LevelName.text = "Tutorial";				break;
				case "Level_Tutorial_2":	LevelName.text = "Tutorial: Ghosts and Gas";		break;
				case "Death_HQ":		LevelName.text = "Death HQ";				break;
			}

			CompleteFrame.SetActive(false);
			GoldFrame.SetActive(false);
			GameControl.GameSave.GameStats.CurrentNode = CurrentNode.name;
		}
	}

	void	ConfirmSelection()
	{
		Audio.Init.PlaySound(MenuConfirm);

		if (CurrentNode.Level)
		{
			// The level is handed over through a static field before the game-init state is queued
			// and taken.
			StateGameInit.CurrentLevel = CurrentNode.Level;

			GameStateManager.Enqueue(GameStateManager.GameStates.GameInit);
			GameStateManager.Dequeue();
		}
		else
		{
			switch (CurrentNode.name)
			{
				case "Level_Tutorial":
					DisplayTutorialPage(TutorialPages, 0);
					break;
				case "Level_Tutorial_2":
					DisplayTutorialPage(SecondTutorialPages, 0);
					break;
				case "Death_HQ":
					DisplayEndScreen();
					break;
			}

			TutorialActive = true;
		}
	}

	void	ReturnToMenu()
	{
		MainMenu.SetActive(true);
		LevelSelectMenu.SetActive(false);
	}

	IEnumerator	AnimateCursor()
	{
		while (true)
		{
			if (BusIsUp)
				BusCursor.transform.position = CurrentNode.transform.position + Vector3.up * 2;
			else
				BusCursor.transform.position = CurrentNode.transform.position;

			BusIsUp = !BusIsUp;

			yield return new WaitForSeconds(0.5f);
		}
	}

	void	DisplayTutorialPage(GameObject[] _tutorial, int _page)
	{
		TutorialReturnPrompt.SetActive(true);

		// Index 8 is tested before clamping, so with eight pages (0 to 7) pressing Right on the
		// last page requests 8, unlocks ReadTutorial and is clamped back to 7.
		if (_page == 8)
		{
			Achievements.Init.UnlockAchievement(ReadTutorial, false, false);
		}

		CurrentTutorial = _tutorial;
		Audio.Init.PlaySound(MenuSelect);

		// Clamp it
		TutorialPage = Mathf.Clamp(_page, 0, CurrentTutorial.Length - 1);

		for (int p = 0; p < CurrentTutorial.Length; ++p)
			CurrentTutorial[p].SetActive(p == TutorialPage);
	}

	void	HideTutorial()
	{
		TutorialReturnPrompt.SetActive(false);
		Audio.Init.PlaySound(MenuSelect);
		TutorialActive = false;
		EndScreenActive = false;
		HideEndScreen();
		
		// Stays null until DisplayTutorialPage first runs; the Death HQ path does not set it.
		if (CurrentTutorial != null)
			foreach (GameObject go in CurrentTutorial)
				go.SetActive(false);
	}

	void	SetNodeByString(string _str)
	{
		gameObject.SetActive(true);

		// GameObject.Find only returns active objects, so every map page is switched on for the
		// lookup and off again; an unknown name makes Find return null and GetComponent then
		// throws.
		foreach (GameObject go in MapPages)
			go.SetActive(true);

		CurrentNode = GameObject.Find(_str).GetComponent<LevelSelectNode>();

		foreach (GameObject go in MapPages)
			go.SetActive(false);
	}

	void	DisplayEndScreen()
	{
		EndScreenActive = true;
		Achievements.Init.UnlockAchievement(DeathInc, false, false);
		// stars[0], stars[1] and stars[2] count the progress entries equal to "0", "1" and "2";
		// any other value is ignored.
		int[] stars = new int[3];
		foreach (string prefIndex in GameControl.Init.PrefLevelProgress)
		{
			switch (prefIndex)
			{
				case "0": stars[0]++; break;
				case "1": stars[1]++; break;
				case "2": stars[2]++; break;
			}
		}
		ProgressCount.SetActive(true);
		ProgressCount.GetComponent<Text>().text = string.Format("{0}\n{1}\n{2}", stars[0], stars[1], stars[2]);
		for (int i = 0; i < DeathHQPages.Length; i++)
		{
			// Picks the page by tens of gold results: 0 to 9 shows page 0 and 25 shows page 2;
			// once the quotient reaches DeathHQPages.Length, no page is shown.
			DeathHQPages[i].SetActive(i == stars[2] / 10);
		}
	}

	void	HideEndScreen()
	{
		ProgressCount.SetActive(false);
		foreach (GameObject go in DeathHQPages)
			go.SetActive(false);
	}
}
