/*
 * Holds one symbol's name, description, upgrade price, level, unlock flag and associated power as
 * settable properties, all filled in by the constructor.
 */
using UnityEngine;

public class Symbol {
    public string Name {
        get;
        set;
    }
    public string Description
    {
        get;
        set;
    }
    public float UpgradePrice
    {
        get;
        set;
    }
    public int Level
    {
        get;
        set;
    }

    public bool Unlocked
    {
        get;
        set;
    }

    public SymbolDetection.Power SymbolPower
    {
        get;
        set;
    }

    /// <summary>
    /// Copies each argument into its matching property without any checks, so a negative price or
    /// an out-of-range level is stored as given.
    /// </summary>
    public Symbol(string symbolName, string symbolDescription, float symbolUpgradePrice, int symbolLevel, bool symbolUnlocked, SymbolDetection.Power symbolPower)
    {
        this.Name = symbolName;
        this.Description = symbolDescription;
        this.UpgradePrice = symbolUpgradePrice;
        this.Level = symbolLevel;
        this.Unlocked = symbolUnlocked;
        this.SymbolPower = symbolPower;
    }
}
