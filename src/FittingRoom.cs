/*
 * A fitting-room screen with three tabs of customization items shown in scroll lists. On enable it
 * binds each tab's item list to its ScrollRectList, opens the Head tab, shows the fitting-room
 * model and dresses it from the saved active items. Choosing an item fills the details panel and
 * puts the item on the model, and on the player too if it is owned. The buy button purchases
 * through ItemsMenu and then equips the item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Soldevia;
using Image = UnityEngine.UI.Image;

/// <summary>
/// The MonoBehaviour for the UI part of the Fitting room.
/// </summary>
public class FittingRoom : TabbedMenu
{
    /// The different tabs in the menu.
    private enum CustomItemsTab
    {
        BODY,
        HEAD,
        REGALIA
    }

    [SerializeField]
    private Transform customizationItemBottom;
    [SerializeField]
    private Transform fittingRoomEve;
    public Transform FittingRoomEve
    {
        get
        {
            return fittingRoomEve;
        }
    }

    /// The scroll lists which display the custom items.
    private ScrollRectList[] scrollLists;
    /// Lists which are needed to know which body part the custom item is meant for.
    private List<Item>[] availableItems;

    /// <summary>
    /// Order matters: InitializeLists must run before the tab press and before
    /// UpdateCustomizationModelItems, because both index availableItems and scrollLists. Index 1 is
    /// the HEAD tab.
    /// </summary>
    void OnEnable()
    {
        InitializeLists();
        SimulateTabPress(1);
        fittingRoomEve.gameObject.SetActive(true);
        UpdateCustomizationModelItems();
    }

    private void InitializeLists()
    {
        // Slot i of both arrays belongs to tab i: 0 body, 1 head, 2 regalia, matching
        // CustomItemsTab and tabContent.
        availableItems = new List<Item>[3];
        availableItems[0] = Lists.Instance.customizationItemsListBody;
        availableItems[1] = Lists.Instance.customizationItemsListHead;
        availableItems[2] = Lists.Instance.customizationItemsListRegalia;

        scrollLists = new ScrollRectList[3];
        scrollLists[0] = tabContent[0].GetComponent<ScrollRectList>();
        scrollLists[1] = tabContent[1].GetComponent<ScrollRectList>();
        scrollLists[2] = tabContent[2].GetComponent<ScrollRectList>();
    }

    protected override void OnTabSelected(int tabIndex)
    {
        InitializeShopPanel((CustomItemsTab)tabIndex);        
    }

    private void InitializeShopPanel(CustomItemsTab tab, bool updateCustomInfo = true)
    {
        int tabIndex = (int)tab;

        List<Item> list = availableItems[tabIndex];
        // Each scroll item gets UpdateCustomItemContainer with this list and updateCustomInfo
        // captured. Items are passed as plain objects and cast back to Item there.
        scrollLists[tabIndex].SetItems(list.ConvertAll<object>(o => o), scrollItem => UpdateCustomItemContainer(scrollLists[tabIndex], scrollItem, updateCustomInfo));
    }

    public void ShowEve(bool show)
    {
        FittingRoomEve.gameObject.SetActive(show);
    }

    /// <summary>
    /// itemIndex indexes the active tab's list, and the item type follows activeTab: 0 body, 1
    /// head, 2 regalia, with any other tab leaving it Null. The item is fetched again from Lists by
    /// its id and switched on or off on the player only.
    /// </summary>
    public void EnableItem(bool enabled, int itemIndex)
    {
        Item.CustomizationItemType itemType = Item.CustomizationItemType.Null;
        if (activeTab == 1)
        {
            itemType = Item.CustomizationItemType.Head;
        }
        else if (activeTab == 0)
        {
            itemType = Item.CustomizationItemType.Body;
        }
        else if (activeTab == 2)
        {
            itemType = Item.CustomizationItemType.Regalia;
        }

        CustomizationItem tempCItem = (CustomizationItem)Lists.Instance.GetItemByID(availableItems[activeTab][itemIndex].id, Item.Type.Customization, itemType);
        PlayerController.Instance.Customization.ToggleCustomizationItem(tempCItem, enabled);
    }

    /// <summary>
    /// Sets up one list cell: its icon, its place in the panel's ToggleGroup, whether it starts on,
    /// and its change listener. It then scrolls the list, and onIndex stays 0 unless this cell is
    /// turned on.
    /// </summary>
    private void UpdateCustomItemContainer(ScrollRectList list, ScrollRectList.ScrollItem listItem, bool updateCustomInfo = true)
    {
        Item item = listItem.item as Item;

        int onIndex = 0;

        listItem.container.FindChild("CustomizationItemIcon").GetComponent<Image>().sprite = item.Icon;
        
        Toggle customizationItemButton = listItem.container.GetComponent<Toggle>();
        customizationItemButton.group = list.Panel.GetComponent<ToggleGroup>();

        // When nothing in the group is on yet, the first cell's details are shown without dressing
        // the model or the player.
        if (!customizationItemButton.group.AnyTogglesOn() && listItem.listIndex == 0)
        {
            UpdateCustomizationItemDetails(item, listItem.listIndex, false);
        }

        // A cell starts on if its item is the saved active one for its slot, or if its toggle is
        // already on.
        if (Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(((CustomizationItem)item).Slot) == item.id || customizationItemButton.isOn)
        {
            if (!customizationItemButton.group.AnyTogglesOn() || updateCustomInfo || customizationItemButton.isOn)
            {
                // Every sibling toggle is turned off by hand before this one is turned on, so only
                // one cell in the panel is on.
                for (int i = 0; i < customizationItemButton.transform.parent.childCount; ++i)
                {
                    Transform child = customizationItemButton.transform.parent.GetChild(i);
                    if (child == customizationItemButton.transform)
                    {
                        continue;
                    }

                    child.GetComponent<Toggle>().isOn = false;
                }

                onIndex = listItem.listIndex;
                customizationItemButton.isOn = true;

                // The details, and with them putting the item on, update only when the item's slot
                // matches the open tab.
                if ((((CustomizationItem)item).Slot == Customization.Slot.Head && activeTab == (int)CustomItemsTab.HEAD)
                || (((CustomizationItem)item).Slot == Customization.Slot.Body && activeTab == (int)CustomItemsTab.BODY)
                || (((CustomizationItem)item).Slot == Customization.Slot.Regalia && activeTab == (int)CustomItemsTab.REGALIA))
                {
                    UpdateCustomizationItemDetails(item, listItem.listIndex);
                }
            }
        }

        // Clearing first means each call leaves exactly one listener, bound to this call's item,
        // however often the cell is set up.
        customizationItemButton.onValueChanged.RemoveAllListeners();
        customizationItemButton.interactable = true;

        customizationItemButton.onValueChanged.AddListener(delegate(bool on)
        {
            if (on)
            {
                UpdateCustomizationItemDetails(item, listItem.listIndex);

                return;
            }

            // Switching off while another toggle in the group is on is just a move to that item,
            // which that toggle's own listener handles.
            if (customizationItemButton.group.AnyTogglesOn())
            {
                return;
            }

            // With no toggle left on, the item is taken off both the player and the fitting-room
            // model, and each of the three slots is handled the same way.
            if ((((CustomizationItem)item).Slot == Customization.Slot.Head))
            {
                PlayerController.Instance.Customization.ToggleCustomizationItem((CustomizationItem)item, false);
                fittingRoomEve.transform.GetComponent<Customization>().ToggleCustomizationItem((CustomizationItem)item, false);
            }
            else if (((CustomizationItem)item).Slot == Customization.Slot.Body)
            {
                PlayerController.Instance.Customization.ToggleCustomizationItem((CustomizationItem)item, false);
                fittingRoomEve.transform.GetComponent<Customization>().ToggleCustomizationItem((CustomizationItem)item, false);
            }
            else if (((CustomizationItem)item).Slot == Customization.Slot.Regalia)
            {
                PlayerController.Instance.Customization.ToggleCustomizationItem((CustomizationItem)item, false);
                fittingRoomEve.transform.GetComponent<Customization>().ToggleCustomizationItem((CustomizationItem)item, false);
            }
        });
        list.ScrollToItem(onIndex);
    }

    /// <summary>
    /// Fills the bottom panel with the item's name, description, icon and price. Owned items (Count
    /// above 0) show "Owned" with the coin hidden and the buy button disabled. With putItemOn the
    /// model always wears the item, while the player wears it only if PlayerPrefs holds a count
    /// above 0.
    /// </summary>
    private void UpdateCustomizationItemDetails(Item customizationItem, int itemIndex, bool putItemOn = true)
    {
        customizationItemBottom.FindChild("ItemName").GetComponent<Text>().text = customizationItem.Name;
        customizationItemBottom.FindChild("ItemDescription").GetComponent<Text>().text = customizationItem.Description;
        customizationItemBottom.FindChild("ItemIcon").FindChild("ItemIcon").GetComponent<Image>().sprite = customizationItem.Icon;


        customizationItemBottom.FindChild("ItemBuyButton").FindChild("ItemButtonContent").FindChild("ItemPrice").GetComponent<Text>().text = customizationItem.Price.ToString();

        if (customizationItem.Count > 0)
        {
            customizationItemBottom.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = "Owned";
            customizationItemBottom.Find("ItemBuyButton/ItemButtonContent/MythCoin").gameObject.SetActive(false);
            customizationItemBottom.FindChild("ItemBuyButton").GetComponent<Button>().interactable = false;
        }
        else
        {
            customizationItemBottom.Find("ItemBuyButton/ItemButtonContent/MythCoin").gameObject.SetActive(true);

            Button button = customizationItemBottom.FindChild("ItemBuyButton").GetComponent<Button>();

            // Cleared on every redraw, so one click buys only the item currently shown.
            button.onClick.RemoveAllListeners();

            button.interactable = true;
            button.onClick.AddListener(delegate()
            {
                ItemsMenu itemsMenu = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items) as ItemsMenu;

                // After a successful buy, the new ownership goes to the cloud and the panel is
                // redrawn for the same item. The item is then turned on for the player through
                // EnableItem, which reads activeTab at click time.
                if (itemsMenu.BuyItem(customizationItem))
                {
                    Soldevia.Cloud.Instance.UpdateNonConsumablesToCloud();
                    UpdateCustomizationItemDetails(customizationItem, itemIndex);
                    EnableItem(true, itemIndex);
                }
            });
        }

        if (putItemOn)
        {
            Customization customization = fittingRoomEve.transform.GetComponent<Customization>();
            customization.ToggleCustomizationItemFittingRoom((CustomizationItem)customizationItem, true);
            if (Soldevia.PlayerPrefs.GetItemCount(Item.Type.Customization, ((CustomizationItem)customizationItem).id) > 0)
            {
                PlayerController.Instance.Customization.ToggleCustomizationItem((CustomizationItem)customizationItem, true);
            }
        }
    }

    /// <summary>
    /// Dresses the model from the saved active item in each slot. An id of 0 means none is saved;
    /// the slot's NATURE item is then taken off the model and that tab is passed to
    /// SetAllTogglesOffForCustomizationTab.
    /// </summary>
    private void UpdateCustomizationModelItems()
    {
        Customization customization = fittingRoomEve.GetComponent<Customization>();

        int activeHeadItem = Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Customization.Slot.Head);
        int activeBodyItem = Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Customization.Slot.Body);
        int activeRegaliaItem = Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Customization.Slot.Regalia);

        if (activeHeadItem != 0)
        {
            customization.ToggleCustomizationItem((CustomizationItem)Lists.Instance.GetItemByID(activeHeadItem, Item.Type.Customization, Item.CustomizationItemType.Head), true);
        }
        else
        {
            SetAllTogglesOffForCustomizationTab(CustomItemsTab.HEAD);
            customization.ToggleCustomizationItem((CustomizationItem)Lists.Instance.GetItemByID((int)CustomizationItem.ID.NATURE_HEAD, Item.Type.Customization, Item.CustomizationItemType.Head), false);
        }

		if (activeBodyItem != 0)
		{
			customization.ToggleCustomizationItem((CustomizationItem)Lists.Instance.GetItemByID(activeBodyItem, Item.Type.Customization, Item.CustomizationItemType.Body), true);
		}
		else
		{
            SetAllTogglesOffForCustomizationTab(CustomItemsTab.BODY);
			customization.ToggleCustomizationItem((CustomizationItem)Lists.Instance.GetItemByID((int)CustomizationItem.ID.NATURE_BODY, Item.Type.Customization, Item.CustomizationItemType.Body), false);
		}

		if (activeRegaliaItem != 0)
		{
			customization.ToggleCustomizationItem((CustomizationItem)Lists.Instance.GetItemByID(activeRegaliaItem, Item.Type.Customization, Item.CustomizationItemType.Regalia), true);
		}
		else
		{
            SetAllTogglesOffForCustomizationTab(CustomItemsTab.REGALIA);
			customization.ToggleCustomizationItem((CustomizationItem)Lists.Instance.GetItemByID((int)CustomizationItem.ID.NATURE_REGALIA, Item.Type.Customization, Item.CustomizationItemType.Regalia), false);
		}
	}

    private void SetAllTogglesOffForCustomizationTab(CustomItemsTab customTab)
    {
        // Reads scrollLists, so InitializeLists must have run first.
        Transform scrollListParentPanel = scrollLists[(int)customTab].Panel;

        for (int i = 0; i < scrollListParentPanel.childCount; ++i)
        {
        }
    }

    void OnDisable()
    {
        // The model is hidden whenever the screen closes, and OnEnable shows it again.
        fittingRoomEve.gameObject.SetActive(false);
        SetAllTogglesOffForCustomizationTab(CustomItemsTab.HEAD);
        SetAllTogglesOffForCustomizationTab(CustomItemsTab.BODY);
        SetAllTogglesOffForCustomizationTab(CustomItemsTab.REGALIA);
    }
}
