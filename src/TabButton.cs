/*
 * A menu entry that exposes its Image as Background and raises OnTabSelected or OnTabDeselected
 * when Select or Deselect is called; TabGroup calls Select on confirm. Pointer events are received
 * but do nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Guarantees the Image that Start reads into Background, which stays null until Start runs.
/// </summary>
[RequireComponent(typeof(Image))]

public class TabButton : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	public TabGroup TabGroup;
	public GameObject Page;

	public GameObject Pip;

	public Image Background { get; private set; }

	public UnityEvent OnTabSelected;
	public UnityEvent OnTabDeselected;

	void	Start()
	{
		Background = GetComponent<Image>();
	}

	public void	Select()
	{
		if (OnTabSelected != null)
			OnTabSelected.Invoke();
	}

	public void	Deselect()
	{
		if (OnTabDeselected != null)
			OnTabDeselected.Invoke();
	}

	public void	OnPointerEnter(PointerEventData _eventData)
	{

	}



	public void OnPointerExit(PointerEventData _eventData)
	{

	}

	public void	OnPointerClick(PointerEventData _eventData)
	{

	}

}
