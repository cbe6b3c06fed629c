/*
 * An Item that also records the customization slot and theme it belongs to; every other value goes
 * to the Item base constructor unchanged.
 */
using UnityEngine;

public class CustomizationItem : Item {

    private Customization.Slot slot;
    private Customization.Theme customTheme;

    /// <summary>
    /// Values run 1 to 24 in groups of three per theme, head, body and regalia in that order, so a
    /// theme's first value is its position times three plus one.
    /// </summary>
    public enum ID {
        NATURE_HEAD = 1,
        NATURE_BODY = 2,
        NATURE_REGALIA = 3,
        WARRIOR_HEAD = 4,
        WARRIOR_BODY = 5,
        WARRIOR_REGALIA = 6,
        HUNTER_HEAD = 7,
        HUNTER_BODY = 8,
        HUNTER_REGALIA = 9,
        ICE_HEAD = 10,
        ICE_BODY = 11,
        ICE_REGALIA = 12,
        INSECT_HEAD = 13,
        INSECT_BODY = 14,
        INSECT_REGALIA = 15,
        CHAIN_HEAD = 16,
        CHAIN_BODY = 17,
        CHAIN_REGALIA = 18,
        STAR_HEAD = 19,
        STAR_BODY = 20,
        STAR_REGALIA = 21,
        PRINCESS_HEAD = 22,
        PRINCESS_BODY = 23,
        PRINCESS_REGALIA = 24,
    }

    public
    CustomizationItem(
        Customization.Slot slot,
        Customization.Theme theme,
        int itemId,
        string itemName,
        Item.Type itemType,
        Item.CustomizationItemType customItemType,
        string itemDescription,
        int itemPrice,
        bool itemEquipped,
        Sprite icon
    ) : base (itemId, itemName, itemType, customItemType, itemDescription, itemPrice, itemEquipped, icon)
    {
        // The prefix is set through the Item type, so it is shared by all items and holds this
        // value after any customization item is built.
        Item.prefix = "Customization_";
        Slot = slot;
        CustomTheme = theme;
    }

    public Customization.Slot Slot {
        get {
            return slot;
        }
        set {
            slot = value;
        }
    }

    public Customization.Theme CustomTheme {
        get {
            return customTheme;
        }
        set {
            customTheme = value;
        }
    }
}
