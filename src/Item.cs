using UnityEngine;

/// <summary>
/// This script holds the data for a shop item or for an item in inventory
/// </summary>
public class Item
{
    public int id { get; set; }
    public string Name { get; set; }
    public Type type;
    public CustomizationItemType customItemType;
    public string Description { get; set; }
    public int Price { get; set; }
    public Sprite Icon { get; set; }
    /// <summary>
    /// Not stored on the item; read from player prefs on every access.
    /// </summary>
    public int Count { get { return Soldevia.PlayerPrefs.GetItemCount(this); } }
    public bool Equipped { get; set; }

    public static string prefix = "Items_";

    public enum ID
    {
        MYTHION_MAGNET = 1,
        FLASHFREEZE = 2,
        GHOSTFORM = 3,
        WINGEDLEAP = 4,
        FREE_POWERUP = 100,
    }

    public enum Type
    {
        PowerUp,
        Customization,
    }

    public enum CustomizationItemType
    {
        Head,
        Body,
        Regalia,
        /// <summary>
        /// Marks an item with no cosmetic slot.
        /// </summary>
        Null,
    }

    /// <summary>
    /// The constructor for shop item
    /// </summary>
    public Item(int itemId, string itemName, Type itemType, string itemDescription, int itemPrice, bool itemEquipped, string spriteName)
    {
        id = itemId;
        Name = itemName;
        type = itemType;
        Description = itemDescription;
        Price = itemPrice;
        Equipped = itemEquipped;
        // Resources.Load gives null when no sprite exists under that name, leaving Icon null.
        Icon = Resources.Load<Sprite>("Textures/Items/" + spriteName);
    }

    /// <summary>
    /// The constructor for cosmetic items
    /// </summary>
    public Item(int itemId, string itemName, Type itemType, CustomizationItemType cItemType, string itemDescription, int itemPrice, bool itemEquipped, Sprite icon)
    {
        id = itemId;
        Name = itemName;
        type = itemType;
        customItemType = cItemType;
        Description = itemDescription;
        Price = itemPrice;
        Equipped = itemEquipped;
        Icon = icon;
    }

    /// <summary>
    /// The constructor for inventory item
    /// </summary>
    public Item(string itemName, int itemPrice, Sprite icon)
    {
        Name = itemName;
        Price = itemPrice;
        Icon = icon;
    }
}
