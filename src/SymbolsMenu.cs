/*
 * Shows the details of a selected symbol and spends Mythions to raise its level. ShowSymbolDetails
 * records the chosen index as the current power, then fills in the name, description, image and
 * level meter. UpgradeSymbolLevel charges a price based on the level of that recorded power and
 * then redraws the details. The index must fit symbolsList, symbolImages and the Power enum alike.
 */
using System.Collections.Generic;
using Soldevia;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class SymbolsMenu : Menu {

    [SerializeField]
    private Lists symbolList;
    [SerializeField]
    private Text symbolName;
    [SerializeField]
    private Text symbolDescription;
    [SerializeField]
    private Image symbolImage;
    [SerializeField]
    private Image symbolLevelMeter;
    [SerializeField]
    private List<Sprite> symbolImages;
    private SymbolDetection.Power currentSymbol;

    private void Start()
    {
        symbolList = new Lists();
        currentSymbol = SymbolDetection.Power.NONE;
    }

    public void ShowSymbolDetails(int symbol) {
        // A new Lists instance is built on every call, which replaces the one assigned in Start or
        // by an earlier call.
        symbolList = new Lists();

        currentSymbol = (SymbolDetection.Power)symbol;
        symbolName.text = symbolList.symbolsList[symbol].Name.ToString();
        symbolDescription.text = symbolList.symbolsList[symbol].Description.ToString();
        symbolImage.sprite = symbolImages[symbol];

        // Levels 1 to 4 map to fixed fill fractions; any other level leaves the meter at its
        // previous fill.
        if (symbolList.symbolsList[symbol].Level == 1) {
            symbolLevelMeter.fillAmount = 0.211f;
        }else if (symbolList.symbolsList[symbol].Level == 2) {
            symbolLevelMeter.fillAmount = 0.444f;
        }else if (symbolList.symbolsList[symbol].Level == 3) {
            symbolLevelMeter.fillAmount = 0.763f;
        } else if (symbolList.symbolsList[symbol].Level == 4) {
            symbolLevelMeter.fillAmount = 1f;
        }
    }

    public void UpgradeSymbolLevel() {
        float currentMythions = Soldevia.PlayerPrefs.Mythions;
        // The price depends on the current level: 10 at level 1, 3000 at level 2 and 10000 at
        // level 3. At level 4, or without enough Mythions, nothing is charged and only the redraw
        // happens.
        if(symbolList.symbolsList[(int)currentSymbol].Level == 1 && currentMythions >= 10f) {
            Soldevia.PlayerPrefs.DeleteMythions(10);
            Soldevia.PlayerPrefs.SymbolLevelUp(currentSymbol);
        }else if(symbolList.symbolsList[(int)currentSymbol].Level == 2 && currentMythions >= 3000f) {
            Soldevia.PlayerPrefs.DeleteMythions(3000);
            Soldevia.PlayerPrefs.SymbolLevelUp(currentSymbol);
        }else if(symbolList.symbolsList[(int)currentSymbol].Level == 3 && currentMythions >= 10000f) {
            Soldevia.PlayerPrefs.DeleteMythions(10000);
            Soldevia.PlayerPrefs.SymbolLevelUp(currentSymbol);
        }
        ShowSymbolDetails((int)currentSymbol);
    }

}
