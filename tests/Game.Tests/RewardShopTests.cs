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

    [Fact]
    public void SymbolUpgradeCostsItsPriceTimesTheLevel()
    {
        StartGame();
        Prefs.Mythions = 2500;
        Prefs.SetSymbolLevel(SymbolDetection.Power.TRIANGLE_DEFENCE, 2);
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Library);
        Host.RunFrames(2);
        LibraryMenu library = (LibraryMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Library);
        library.SwitchMenu(1);
        int row = Lists.Instance.symbolsList.FindIndex(s => s.SymbolPower == SymbolDetection.Power.TRIANGLE_DEFENCE);

        library.transform.Find("SymbolsScrollRectBackground/SymbolsScrollRectPanel").GetChild(row).Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        Assert.Equal(500, Prefs.Mythions);
        Assert.Equal(3, Prefs.GetSymbolLevel(SymbolDetection.Power.TRIANGLE_DEFENCE));
        AssertNoExceptions();
    }

    [Fact]
    public void InAppPurchaseGrantsNothingUntilTheStoreIsPaid()
    {
        OnePF.OpenIAB.StandInAddProduct(new OnePF.SkuDetails("{\"sku\":\"mythions_500\",\"title\":\"500 Mythions (Game)\",\"description\":\"500 Mythions\",\"price\":\"0,99\"}"));
        StartGame();
        Prefs.Mythions = 50;
        ItemsMenu items = OpenItemsMenu();
        // The currency tab lists the free video first, then the store's products.
        items.UpdateCurrencies();
        Button buy = items.transform.Find("tabContent2").GetComponent<ScrollRectList>().ScrollItems[1].container.Find("ItemBuyButton").GetComponent<Button>();

        buy.onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(50, Prefs.Mythions);

        OnePF.OpenIAB.StandInPayNext("mythions_500");
        buy.onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(550, Prefs.Mythions);
        AssertNoExceptions();
    }
}
