/*
 * Builds a list of item rows under itemListRectTransform from one of two lists held by a Lists
 * instance: menu 1 shows power-ups and menu 2 shows customization items. Start creates the Lists
 * and shows menu 1. Each PopulateMenu call destroys the old rows, sizes the container, and then
 * adds one prefab row per item, filling in its name and description.
 */
using Parse;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelectChooseItemsMenu : Soldevia.Menu
{
	public GameObject itemPrefab;
	public RectTransform itemRectTransform;
	public RectTransform itemListRectTransform;
	public Image itemIcon;
	public Text itemName;
	public Text itemDescription;
	public Text itemQuantity;
	public float width;
	public float height;
	public float ratio;
	private Lists itemList;
	public int powerUpItemCount = 0;

	void Start()
	{
		itemList = new Lists();
		PopulateMenu (1);
	}
	public void DestroyListChildren()
	{
		int childCount = itemListRectTransform.transform.childCount;
		// Runs from the last child down to the first; other code can still see the destroyed rows
		// until the frame ends.
		for (int i = childCount - 1; i >= 0; i--) 
		{
			Destroy(itemListRectTransform.GetChild (i).gameObject);
		}
	}
	public void PopulateMenu(int selectedMenu)
	{
		DestroyListChildren();
		if (selectedMenu == 1) 
		{
			// Each item adds 400 units of height, so 3 power-ups give a 960 by 1200 container; any
			// other menu number only clears the rows.
			itemListRectTransform.sizeDelta = new Vector2 (960, 400 * itemList.powerUpsList.Count);
		} 
		else if (selectedMenu == 2)
		{
			itemListRectTransform.sizeDelta = new Vector2 (960, 400 * itemList.customizationItemsList.Count);
		}
		if (selectedMenu == 1) 
		{
			foreach (Item item in itemList.powerUpsList)
			{
				GameObject instance = Instantiate(itemPrefab);
				instance.name = item.Name;
				// Passing false keeps the prefab's local layout under the container.
				instance.transform.SetParent (this.itemListRectTransform.transform, false);
				FindRowText(instance, itemName).text = item.Name;
				FindRowText(instance, itemDescription).text = item.Description;
			}
		}
		else if (selectedMenu == 2)
		{
			foreach (Item item in itemList.customizationItemsList)
			{
				GameObject instance = Instantiate(itemPrefab);
				instance.name = item.Name;
				instance.transform.SetParent (this.itemListRectTransform.transform, false);
				FindRowText(instance, itemName).text = item.Name;
				FindRowText(instance, itemDescription).text = item.Description;
			}
		}
	}
	private Text FindRowText(GameObject instance, Text template)
	{
		// Finds a row Text, including inactive ones, whose name matches the template's; with no
		// match, the text is written to the template itself.
		Text found = instance.GetComponentsInChildren<Text>(true).FirstOrDefault(t => t.name == template.name);
		return found != null ? found : template;
	}
	public void StartLevel(int level)
	{
		// Any level other than 0 does nothing.
		if (level == 0) 
		{
			SceneManager.LoadScene (GameSettings.Scenes.Level);
		}
	}
}
