/*
 * Lists the AR markers as buttons in a horizontally paged UI strip and mirrors the selection made
 * in ARMarkerManager. Start wires the optional auto-fly toggle, adds the fixed and GPS markers,
 * reads the autoflight config flag, and subscribes to marker, auto-fly state and view-change
 * events. Every add or remove recomputes the page count and calls displayPage, which slides
 * placeListParent by whole page widths and updates the arrow buttons and page label. Hand markers
 * (types 3 and 4) live in handMarkerItems and are rebuilt on each list reload; the others live in
 * items. Auto-fly sends the selected GPS marker through SmartfoxManager and follows the state the
 * server reports back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ARMakerListMenu : MonoBehaviour
{
	[SerializeField]
	private RectTransform placeListParent;

	[SerializeField]
	private GameObject ARMakerMenuItemLPrefab;

	[SerializeField]
	private GameObject ARMakerMenuItemGroundPrefab;

	[SerializeField]
	private GameObject AdminItemPrefab;

	[SerializeField]
	private GameObject NextButton;

	[SerializeField]
	private GameObject PrevButton;

	[SerializeField]
	private Text pageText;

	/// <summary>
	/// Distance in UI units that placeListParent moves for each page.
	/// </summary>
	[SerializeField]
	private int pageWidth = 463;

	[SerializeField]
	private int numberofPages = 1;

	[SerializeField]
	private int itemsPerPage = 6;

	/// <summary>
	/// A 1-based page index that the arrow buttons and RemoveMarker keep within 1..numberofPages.
	/// </summary>
	[SerializeField]
	private int pageSelected = 1;

	private GameObject autoFlyButtonContainer;

	private ToggleButton autoFlyButton;

	private bool enabledAutoFly;

	private bool isFlying;

	private Dictionary<int, ARMarkerMenuItem> items = new Dictionary<int, ARMarkerMenuItem>();

	private int currentARMarker = 1;

	private Dictionary<int, ARMarkerMenuItem> handMarkerItems = new Dictionary<int, ARMarkerMenuItem>();

	private void Start()
	{
		// The auto-fly controls are optional; without this child, autoFlyButton and its container
		// stay null, which is why later uses are null-conditional.
		Transform flyButton = base.transform.Find("AutoFly/FlyButton");
		if (flyButton != null)
		{
			autoFlyButtonContainer = base.transform.Find("AutoFly").gameObject;
			Button button = flyButton.GetComponent<Button>();
			button.onClick.AddListener(OnAutoFlyButtonClicked);
			autoFlyButton = flyButton.GetComponent<ToggleButton>();
			if (autoFlyButton == null)
			{
				autoFlyButton = flyButton.gameObject.AddComponent<ToggleButton>();
			}
			autoFlyButton.LoadSprites("autofly_start_button", "autofly_stop_button", "autofly_start_gp", "autofly_stop_gp");
			autoFlyButton.LoadDisabledSprite("autofly_start_disabled.png", false);
			// The container stays hidden until AddMarker runs with autoflight enabled.
			autoFlyButtonContainer.SetActive(false);
		}
		RemoveHandMarkerOjbects();
		foreach (MarkerInfo marker in ARMarkerManager.Instance.GetGPSMarkers.Values)
		{
			AddMarker(marker);
		}
		if (ConfigLoader.configData.HasField("autoflight"))
		{
			enabledAutoFly = ConfigLoader.configData["autoflight"].b;
		}
		ARMarkerManager.markerEvent += AddMarker;
		ARMarkerManager.removeMarkerEvent += RemoveMarker;
		ARMarkerManager.selectEvent += SelectMarker;
		NextButton.GetComponent<Button>().onClick.AddListener(NextPage);
		PrevButton.GetComponent<Button>().onClick.AddListener(PreviousPage);
		TSfsManager.OnAutoFlyState += UpdateAutoFlyButton;
		GameStateManager.OnGoToARViewState += GoToARView;
		ARMarkerManager.markerListLoaded += RemoveHandMarkerOjbects;
	}

	private void OnDestroy()
	{
		ARMarkerManager.markerEvent -= AddMarker;
		ARMarkerManager.removeMarkerEvent -= RemoveMarker;
		ARMarkerManager.selectEvent -= SelectMarker;
		TSfsManager.OnAutoFlyState -= UpdateAutoFlyButton;
		GameStateManager.OnGoToARViewState -= GoToARView;
		ARMarkerManager.markerListLoaded -= RemoveHandMarkerOjbects;
	}

	/// <summary>
	/// Clears and rebuilds the hand marker buttons from fixedMarkers, so a reload never hits a
	/// duplicate key in handMarkerItems.
	/// </summary>
	private void RemoveHandMarkerOjbects()
	{
		foreach (ARMarkerMenuItem item in handMarkerItems.Values)
		{
			Object.Destroy(item.gameObject);
		}
		handMarkerItems.Clear();
		foreach (MarkerInfo marker in ARMarkerManager.Instance.fixedMarkers.Values)
		{
			AddMarker(marker);
		}
	}

	/// <summary>
	/// Starting auto-fly needs the current selection to be a non-hand marker; otherwise isFlying
	/// stays false and the toggle shows off. Pressing while flying cancels the destination whatever
	/// is selected.
	/// </summary>
	public void OnAutoFlyButtonClicked()
	{
		if (!isFlying)
		{
			if (items.ContainsKey(currentARMarker))
			{
				isFlying = true;
				MarkerInfo marker = ARMarkerManager.Instance.GetGPSMarkers[currentARMarker];
				SmartfoxManager.instance.sfsPublicMessages.sendAutoFlyPoint(marker);
			}
		}
		else
		{
			SmartfoxManager.instance.sfsPublicMessages.cancelDest();
			isFlying = false;
		}
		autoFlyButton.IsOn = isFlying;
		SoundManager.instance.PlayButtonClick();
	}

	private void UpdateAutoFlyButton(int state)
	{
		// State 1 means flying; any other value turns the toggle off.
		if (state == 1)
		{
			isFlying = true;
		}
		else
		{
			isFlying = false;
		}
		if (autoFlyButton != null)
		{
			autoFlyButton.IsOn = isFlying;
		}
	}

	public void NextPage()
	{
		Debug.Log("Next clicked");
		if (pageSelected < numberofPages)
		{
			pageSelected++;
			displayPage();
		}
		SoundManager.instance.PlayButtonClick();
	}

	public void PreviousPage()
	{
		if (pageSelected > 1)
		{
			pageSelected--;
			displayPage();
		}
		SoundManager.instance.PlayButtonClick();
	}

	private void displayPage()
	{
		// With a page width of 463, page 3 puts the strip at x = -926, which brings the third
		// block of items into view.
		placeListParent.anchoredPosition = new Vector2(-(pageSelected - 1) * pageWidth, 0f);
		if (pageSelected > 0 && pageSelected < numberofPages)
		{
			NextButton.SetActive(true);
		}
		else
		{
			NextButton.SetActive(false);
		}
		if (pageSelected > 1 && pageSelected <= numberofPages)
		{
			PrevButton.SetActive(true);
		}
		else
		{
			PrevButton.SetActive(false);
		}
		if (numberofPages > 1)
		{
			pageText.gameObject.SetActive(true);
		}
		else
		{
			pageText.gameObject.SetActive(false);
		}
		pageText.text = pageSelected + "/" + numberofPages;
	}

	private void AddMarker(MarkerInfo marker)
	{
		GameObject itemObject;
		if (marker.type == 3 || marker.type == 4)
		{
			itemObject = Object.Instantiate(ARMakerMenuItemGroundPrefab, placeListParent, worldPositionStays: false);
		}
		else if (marker.type == 2)
		{
			itemObject = Object.Instantiate(ARMakerMenuItemLPrefab, placeListParent, worldPositionStays: false);
		}
		else if (marker.type == 0)
		{
			itemObject = Object.Instantiate(AdminItemPrefab, placeListParent, worldPositionStays: false);
		}
		else
		{
			itemObject = Object.Instantiate(ARMakerMenuItemGroundPrefab, placeListParent, worldPositionStays: false);
		}
		ARMarkerMenuItem menuItem = itemObject.GetComponent<ARMarkerMenuItem>();
		// Copied into locals so the click delegate keeps this marker's own ID and type.
		int markerId = marker.ID;
		bool isGroundMarker = marker.type == 3 || marker.type == 4;
		menuItem.SetMarkerInfo(markerId.ToString() ?? "", marker.placeName);
		// Observers get no click handler, so they can view the list but cannot select from it.
		if (!GameManager.isObserver)
		{
			itemObject.GetComponent<Button>().onClick.AddListener(delegate
			{
				ARMarkerManager.Instance.SelectMarker(markerId, isGroundMarker);
			});
		}
		if (marker.type == 3 || marker.type == 4)
		{
			handMarkerItems.Add(markerId, menuItem);
		}
		else
		{
			items.Add(marker.ID, menuItem);
		}
		UpdateNumberofPages();
		if (enabledAutoFly)
		{
			autoFlyButtonContainer?.SetActive(true);
		}
		displayPage();
	}

	private void UpdateNumberofPages()
	{
		// Integer division rounds toward zero: with 6 per page, 6 items give 1 page, 7 give 2, and
		// 0 items still give 1 because -1 / 6 is 0 in C#.
		numberofPages = 1 + (items.Count + handMarkerItems.Count - 1) / itemsPerPage;
	}

	private void RemoveMarker(int key)
	{
		Object.Destroy(items[key].gameObject);
		items.Remove(key);
		UpdateNumberofPages();
		if (items.Count < 1)
		{
			autoFlyButtonContainer?.SetActive(false);
		}
		// Keeps the current page valid after the list shrinks; for example, removing the only item
		// on page 3 of 3 moves the view to page 2.
		if (pageSelected > numberofPages)
		{
			pageSelected = numberofPages;
		}
		displayPage();
		// Auto-fly becomes non-interactable after any removal and stays that way until
		// SelectMarker enables it again.
		autoFlyButton?.SetInteractable(_isOn: false);
	}

	private void SelectMarker(int id, bool isHandMarker)
	{
		if (items.ContainsKey(currentARMarker))
		{
			items[currentARMarker].SetSelect(isSelect: false);
		}
		if (handMarkerItems.ContainsKey(currentARMarker))
		{
			handMarkerItems[currentARMarker].SetSelect(isSelect: false);
		}
		if (id == -1)
		{
			return;
		}
		if (isHandMarker)
		{
			handMarkerItems[id].SetSelect(isSelect: true);
		}
		else
		{
			items[id].SetSelect(isSelect: true);
		}
		currentARMarker = id;
		autoFlyButton?.SetInteractable(_isOn: true);
		// The page comes from the button's position among placeListParent's children: sibling
		// index 7 with 6 per page gives page 2.
		int siblingIndex = ((!isHandMarker) ? items[id].transform.GetSiblingIndex() : handMarkerItems[id].transform.GetSiblingIndex());
		int page = 1 + siblingIndex / itemsPerPage;
		if (page <= numberofPages)
		{
			pageSelected = page;
			displayPage();
		}
	}

	private void GoToARView()
	{
		base.gameObject.SetActive(false);
	}
}
