using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu that allows for multiple tabs. Set the tab content to the list of pages within the same order!
/// </summary>
public abstract class TabbedMenu : Soldevia.Menu
{
	/// <summary>
	/// The toggles for the menu tabs. Tabs are automatically assigned index based off of the list order.
	/// </summary>
	[SerializeField]
	private Toggle[] tabToggles;
	/// <summary>
	/// The tab content. This consists of the menu gameobjects that the tabs will activate/deactivate. Ideally,
	/// tab content and tab toggle counts should be equal. If this is the case, they are automatically assigned index
	/// based off of the list order.
	/// </summary>
	[SerializeField]
	protected GameObject[] tabContent;

	protected int activeTab;

	private bool initialized;

	protected abstract void OnTabSelected(int tabIndex);

	/// <summary>
	/// Wires each toggle to its tab index; the initialized flag lets the other methods call this
	/// early without wiring twice.
	/// </summary>
	private void Awake()
	{
		if(initialized)
			return;

		// A count mismatch or an empty list leaves initialized false, so Start does nothing and
		// UntoggleAll returns early.
		if(tabToggles.Length != tabContent.Length)
		{
			Debug.LogError("Tab count must equal to tab content count!");
			return;
		}

		if(tabToggles.Length == 0)
		{
			Debug.LogError("No toggles");
			return;
		}

		// Assign indicies to toggles by the list element order
		for(int i = 0; i < tabToggles.Length; i++)
		{
			if(tabToggles[i] == null)
				continue;

			// Copies the loop index so each listener keeps its own tab number rather than the
			// final value of i.
			int temp = i;
			// Clears earlier listeners so repeated wiring never makes one press switch tabs twice.
			tabToggles[i].onValueChanged.RemoveAllListeners();
			tabToggles[i].onValueChanged.AddListener(delegate(bool on)
			{
				// Only the toggle turning on switches tabs; the off events raised when other tabs
				// are untoggled are ignored.
				if(on == true)
					OnTabSwitch(temp);
			});
		}
		initialized = true;
	}

	private void Start()
	{
		if(!initialized)
			return;

		// Check if any of the tabs are toggled already
		for(int i = 0; i < tabToggles.Length; i++)
		{
			// Opens the first toggle already on at start; if none is on, no content is shown.
			if(tabToggles[i].isOn)
			{
				OnTabSwitch(i);
				break;
			}
		}
	}

	/// <summary>
	/// Hides every page, untoggles the other tabs, then shows the chosen page and tells the
	/// subclass.
	/// </summary>
	private void OnTabSwitch(int tabIndex)
	{
		if(initialized == false)
			Awake();

		// Disable all content first
		for(int i = 0; i < tabContent.Length; i++)
			tabContent[i].SetActive(false);

		// Untoggle the rest of the tabs
		for(int i = 0; i < tabToggles.Length; i++)
		{
			if(i == tabIndex)
				continue;
			// Setting these off fires their listeners with false, which are ignored, so no
			// recursion occurs.
			tabToggles[i].isOn = false;
		}

		tabContent[tabIndex].SetActive(true); // Enable wanted content
		activeTab = tabIndex;
		OnTabSelected(tabIndex);
	}

	public virtual void SimulateTabPress(int tabIndex)
	{
		if(!initialized)
			Awake();

		// Turning the toggle on raises its listener, which performs the switch; a toggle already
		// on raises no change.
		tabToggles[tabIndex].isOn = true;
	}

	public void UntoggleAll()
	{
		if(!initialized)
		{
			Awake();
			if(!initialized)
				return;
		}

		for(int i = 0; i < tabToggles.Length; i++)
		{
			if(tabToggles[i] != null)
				tabToggles[i].isOn = false;
			if(tabContent[i] != null)
				tabContent[i].SetActive(false);
		}
	}
}
