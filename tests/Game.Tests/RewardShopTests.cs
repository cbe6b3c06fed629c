using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Prefs = Soldevia.PlayerPrefs;

/// <summary>Jobs 13-18, 20, 22, 36: rewards, the shop, quests, symbol upgrades, purchases, cheats.</summary>
public class RewardShopTests : GameTest
{
    /// <summary>The main menu's shop, open on its charms tab.</summary>
    static ItemsMenu OpenItemsMenu()
    {
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Items);
        Host.RunFrames(2);
        return (ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items);
    }

    /// <summary>The row of the charm in the shop's charms list.</summary>
    static Transform CharmRow(ItemsMenu items, Item.ID id)
    {
        ScrollRectList list = items.transform.Find("tabContent0").GetComponent<ScrollRectList>();
        return list.ScrollItems.First(row => ((Item)row.item).id == (int)id).container;
    }

    [Fact]
    public void BoughtCharmIsPaidCountedAndEquipped()
    {
        StartGame();
        Prefs.Mythions = 500;
        ItemsMenu items = OpenItemsMenu();
        Transform row = CharmRow(items, Item.ID.FLASHFREEZE);

        row.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        row.Find("ItemEquipToggle").GetComponent<Toggle>().isOn = true;
        Host.RunFrames(2);

        Assert.Equal(400, Prefs.Mythions);
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("PowerUp_2Count"));
        Assert.Equal((int)Item.ID.FLASHFREEZE, Prefs.GetActivePowerUp().id);
        AssertNoExceptions();
    }

    [Fact]
    public void CharmDearerThanTheMythionsIsRefused()
    {
        StartGame();
        Prefs.Mythions = 150;
        ItemsMenu items = OpenItemsMenu();
        int popups = Popup.PopupCount;

        CharmRow(items, Item.ID.GHOSTFORM).Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        Assert.Equal(150, Prefs.Mythions);
        Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("PowerUp_3Count"));
        // The store lists no bundle to cover the shortfall, so the popup offers none.
        Assert.Equal(popups + 1, Popup.PopupCount);
        Assert.Equal("No internet connection", Popup.PopupStack.Last().transform.Find("MessageTitle").GetComponent<Text>().text);
        AssertNoExceptions();
    }

    [Fact]
    public void BoughtCustomizationItemIsPaidOwnedAndWorn()
    {
        StartGame();
        Prefs.Mythions = 1000;
        // The fitting room is entered from the shop.
        OpenItemsMenu();
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.FittingRoom);
        Host.RunFrames(2);
        FittingRoom room = (FittingRoom)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.FittingRoom);
        // The head tab is open; the warrior helmet's row is chosen, then its buy button pressed.
        ScrollRectList heads = room.transform.Find("tabContent1").GetComponent<ScrollRectList>();
        heads.ScrollItems.First(row => ((Item)row.item).id == (int)CustomizationItem.ID.CHAIN_HEAD).container.GetComponent<Toggle>().isOn = true;
        GameObject.Find("customizationItemBottom").transform.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        Assert.Equal(400, Prefs.Mythions);
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("Customization_16Count"));
        Assert.Equal(16, UnityEngine.PlayerPrefs.GetInt("Customization_Head_Active"));
        Assert.Equal("eve_head_chain", PlayerController.Instance.transform.Find("Eve/eve_head").GetComponent<SkinnedMeshRenderer>().sharedMesh.name);
        AssertNoExceptions();
    }
}
