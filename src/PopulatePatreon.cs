/*
 * Fills a text block with the comma-separated names from GameControl.PatreonNames, one per line,
 * then scrolls it up and down between its start height and its preferred height minus 100.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopulatePatreon : MonoBehaviour {

	public Text NameList;
	string[] Names;

	bool MovingDown;
	float StartY, EndY;

	RectTransform RTransform;

	void Awake()
	{
		Names = GameControl.PatreonNames.Split(',');
		NameList.text = "\n\n";
		foreach (string _name in Names)
		{
			NameList.text += _name + "\n";
		}
		NameList.text += "\n";
	}

	void Start()
	{
		RTransform = NameList.GetComponent<RectTransform>();
		StartY = RTransform.anchoredPosition.y;
		// Awake has already filled the text, so preferredHeight here reflects the full list.
		EndY = NameList.preferredHeight - 100;
	}

	void FixedUpdate()
	{
		RTransform.anchoredPosition += Vector2.up * 0.75f * (MovingDown ? -1 : 1);
		// Moves 0.75 units per fixed step and flips direction only after a bound is crossed, so it
		// passes each bound by up to one step.
		if (RTransform.anchoredPosition.y > EndY || RTransform.anchoredPosition.y < StartY)
		{
			MovingDown = !MovingDown;
		}
	}
}
