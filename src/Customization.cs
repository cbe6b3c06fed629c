/*
 * Dresses the character by swapping the skinned mesh and material of the head, dress and regalia
 * renderers to match saved customization items. Start, which OnLevelWasLoaded runs again for
 * certain scenes, first undoes temporary items. It then builds the renderer, material and mesh
 * lookups on demand and applies each slot's saved item, falling back to the normal look when a
 * slot is empty. ToggleCustomizationItem stores the choice in the player preferences and updates
 * the visuals, while the fitting-room variant only changes the visuals.
 */
using Soldevia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Customization : MonoBehaviour 
{
    public static string prefix = "Customization_";
    /// <summary>
    /// Keyed by slot; GetRenderers fills it from the character's child objects.
    /// </summary>
    private Dictionary<Slot, SkinnedMeshRenderer> renderers;
    /// <summary>
    /// One material per theme, with an entry for every Theme value.
    /// </summary>
    private Dictionary<Theme, Material> materials;
    /// <summary>
    /// Mesh per slot and theme; the normal head and regalia entries are null, which leaves those
    /// renderers with no mesh.
    /// </summary>
    private Dictionary<Slot, Dictionary<Theme, Mesh>> meshes;

    /// <summary>
    /// Read from the preferences on each access, so it always reflects the currently saved item.
    /// </summary>
    public int CustomHead
    {
        get
        {
            return Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Slot.Head);
        }
    }

    public int CustomDress
    {
        get
        {
            return Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Slot.Body);
        }
    }

    public int CustomRegalia
    {
        get
        {
            return Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Slot.Regalia);
        }
    }

    private void Start()
    {
        // Skips setup when no object tagged Server exists or when the splash screen scene is
        // active.
        if(GameObject.FindGameObjectWithTag("Server") == null || SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.SplashScreen)
        {
            return;
        }
        // Temporary items are reset before the saved ones are applied, so a temporary item does
        // not remain on the model.
        ResetTempCustomizationItems();

        if (renderers == null)
        {
            GetRenderers();
        }

        if (materials == null)
        {
            GetMaterials();
        }

        if (meshes == null)
        {
            GetMeshes();
        }

        int head = Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Slot.Head);
        int dress = Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Slot.Body);
        int regalia = Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Slot.Regalia);

        // A saved ID of 0 means the slot is empty. The slot's nature item is then disabled only to
        // supply the slot, which resets the saved value and shows the normal mesh and material.
        if (head != 0)
        {
            ToggleCustomizationItem(Lists.Instance.GetItemByID(head, Item.Type.Customization, Item.CustomizationItemType.Head) as CustomizationItem, true);
        }
        else
        {
            ToggleCustomizationItem(Lists.Instance.GetItemByID((int)CustomizationItem.ID.NATURE_HEAD, Item.Type.Customization, Item.CustomizationItemType.Head) as CustomizationItem, false);
        }
        
        if (dress != 0)
        {
			ToggleCustomizationItem(Lists.Instance.GetItemByID(dress, Item.Type.Customization, Item.CustomizationItemType.Body) as CustomizationItem, true);
        }
        else
        {
			ToggleCustomizationItem(Lists.Instance.GetItemByID((int)CustomizationItem.ID.NATURE_BODY, Item.Type.Customization, Item.CustomizationItemType.Body) as CustomizationItem, false);
        }

        if (regalia != 0)
        {
			ToggleCustomizationItem(Lists.Instance.GetItemByID(regalia, Item.Type.Customization, Item.CustomizationItemType.Regalia) as CustomizationItem, true);
        }
        else
        {
			ToggleCustomizationItem(Lists.Instance.GetItemByID((int)CustomizationItem.ID.NATURE_REGALIA, Item.Type.Customization, Item.CustomizationItemType.Regalia) as CustomizationItem, false);
        }
    }

    void OnLevelWasLoaded(int scene)
    {
        // Start runs again after the level or main menu loads, and after the loading screen unless
        // it followed the splash screen.
        if(scene == GameSettings.Scenes.Level || scene == GameSettings.Scenes.MainMenu || (scene == GameSettings.Scenes.LoadingScreen && LoadingScreen.previousScene != GameSettings.Scenes.SplashScreen)) {
            Start();
        }
    }

    /// <summary>
    /// Saves or resets the item for its slot (in the temporary store when tempCustomization is
    /// true), then shows the item's theme or the normal theme. The lookups are built first if Start
    /// has not run.
    /// </summary>
    public void ToggleCustomizationItem(CustomizationItem customizationItem, bool enabled, bool tempCustomization=false)
    {
        if (renderers == null)
        {
            GetRenderers();
        }

        if (materials == null)
        {
            GetMaterials();
        }

        if (meshes == null)
        {
            GetMeshes();
        }

        if (!enabled)
        {
            Soldevia.PlayerPrefs.ResetCustomizationItemForSlot(customizationItem.Slot, tempCustomization);
        }
        else
        {
            Soldevia.PlayerPrefs.SetActiveCustomizationItem(customizationItem, tempCustomization);
        }

        SkinnedMeshRenderer renderer = renderers[customizationItem.Slot];

        if (enabled)
        {
            renderer.sharedMesh = meshes[customizationItem.Slot][customizationItem.CustomTheme];
            renderer.sharedMaterial = materials[customizationItem.CustomTheme];
        }
        else
        {
            renderer.sharedMesh = meshes[customizationItem.Slot][Theme.normal];
            renderer.sharedMaterial = materials[Theme.normal];
        }
    }

	/// <summary>
	/// Same visuals as ToggleCustomizationItem, but the preferences are untouched, so the saved
	/// look returns when Start runs again.
	/// </summary>
	public void ToggleCustomizationItemFittingRoom(CustomizationItem customizationItem, bool enabled, bool tempCustomization=false)
    {
        if (renderers == null)
        {
            GetRenderers();
        }

        if (materials == null)
        {
            GetMaterials();
        }

        if (meshes == null)
        {
            GetMeshes();
        }

        SkinnedMeshRenderer renderer = renderers[customizationItem.Slot];

        if (enabled)
        {
            renderer.sharedMesh = meshes[customizationItem.Slot][customizationItem.CustomTheme];
            renderer.sharedMaterial = materials[customizationItem.CustomTheme];
        }
        else
        {
            renderer.sharedMesh = meshes[customizationItem.Slot][Theme.normal];
            renderer.sharedMaterial = materials[Theme.normal];
        }
    }

    /// <summary>
    /// Disables each slot that holds a temporary item with the temporary flag, so only the
    /// temporary store is reset, and puts that renderer back to the normal theme.
    /// </summary>
    public void ResetTempCustomizationItems()
    {
        int tempHead = Soldevia.PlayerPrefs.GetActiveTempCustomizationItemForSlot(Slot.Head);
        int tempBody = Soldevia.PlayerPrefs.GetActiveTempCustomizationItemForSlot(Slot.Body);
        int tempRegalia = Soldevia.PlayerPrefs.GetActiveTempCustomizationItemForSlot(Slot.Regalia);

        if (tempHead != 0)
        {
            ToggleCustomizationItem(Lists.Instance.GetItemByID(tempHead, Item.Type.Customization, Item.CustomizationItemType.Head) as CustomizationItem, false, true);
        }
        if (tempBody != 0)
        {
            ToggleCustomizationItem(Lists.Instance.GetItemByID(tempBody, Item.Type.Customization, Item.CustomizationItemType.Body) as CustomizationItem, false, true);
        }
        if (tempRegalia != 0)
        {
            ToggleCustomizationItem(Lists.Instance.GetItemByID(tempRegalia, Item.Type.Customization, Item.CustomizationItemType.Regalia) as CustomizationItem, false, true);
        }
    }

    /// <summary>
    /// Expects an Eve child that holds eve_head, eve_dress and eve_regalia.
    /// </summary>
    private void GetRenderers()
    {
        renderers = new Dictionary<Slot, SkinnedMeshRenderer>();
        renderers.Add(Slot.Head, transform.FindChild("Eve").FindChild("eve_head").GetComponent<SkinnedMeshRenderer>());
        renderers.Add(Slot.Body, transform.FindChild("Eve").FindChild("eve_dress").GetComponent<SkinnedMeshRenderer>());
        renderers.Add(Slot.Regalia, transform.FindChild("Eve").FindChild("eve_regalia").GetComponent<SkinnedMeshRenderer>());
    }

    private void GetMaterials()
    {
        materials = new Dictionary<Theme, Material>();
        // The normal material comes from the EveCustomization folder, and the themed ones come
        // from materials.
        materials.Add(Theme.normal, ResourceManager.Instance.GetResource<Material>("EveCustomization/EveDress"));
        materials.Add(Theme.nature, ResourceManager.Instance.GetResource<Material>("materials/EveCustomNature"));
        materials.Add(Theme.warrior, ResourceManager.Instance.GetResource<Material>("materials/EveCustomWarrior"));
        materials.Add(Theme.hunter, ResourceManager.Instance.GetResource<Material>("materials/EveCustomHunter"));
        materials.Add(Theme.ice, ResourceManager.Instance.GetResource<Material>("materials/EveCustomIce"));
        materials.Add(Theme.insect, ResourceManager.Instance.GetResource<Material>("materials/EveCustomInsect"));
        materials.Add(Theme.chain, ResourceManager.Instance.GetResource<Material>("materials/EveCustomChain"));
        materials.Add(Theme.star, ResourceManager.Instance.GetResource<Material>("materials/EveCustomStar"));
        materials.Add(Theme.princess, ResourceManager.Instance.GetResource<Material>("materials/EveCustomPrincess"));
    }

    private void GetMeshes()
    {
        meshes = new Dictionary<Slot, Dictionary<Theme, Mesh>>();
        meshes.Add(Slot.Head, new Dictionary<Theme, Mesh>());
        meshes[Slot.Head].Add(Theme.normal, null);
        meshes[Slot.Head].Add(Theme.nature, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_nature"));
        meshes[Slot.Head].Add(Theme.warrior, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_warrior"));
        meshes[Slot.Head].Add(Theme.hunter, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_hunter"));
        meshes[Slot.Head].Add(Theme.ice, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_ice"));
        meshes[Slot.Head].Add(Theme.insect, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_insect"));
        meshes[Slot.Head].Add(Theme.chain, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_chain"));
        meshes[Slot.Head].Add(Theme.star, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_star"));
        meshes[Slot.Head].Add(Theme.princess, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_head_princess"));

        meshes.Add(Slot.Body, new Dictionary<Theme, Mesh>());
        // Only the body has a normal mesh, the base dress.
        meshes[Slot.Body].Add(Theme.normal, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress"));
        meshes[Slot.Body].Add(Theme.nature, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_nature"));
        meshes[Slot.Body].Add(Theme.warrior, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_warrior"));
        meshes[Slot.Body].Add(Theme.hunter, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_hunter"));
        meshes[Slot.Body].Add(Theme.ice, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_ice"));
        meshes[Slot.Body].Add(Theme.insect, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_insect"));
        meshes[Slot.Body].Add(Theme.chain, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_chain"));
        meshes[Slot.Body].Add(Theme.star, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_star"));
        meshes[Slot.Body].Add(Theme.princess, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_dress_princess"));

        meshes.Add(Slot.Regalia, new Dictionary<Theme, Mesh>());
        meshes[Slot.Regalia].Add(Theme.normal, null);
        meshes[Slot.Regalia].Add(Theme.nature, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_nature"));
        meshes[Slot.Regalia].Add(Theme.warrior, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_warrior"));
        meshes[Slot.Regalia].Add(Theme.hunter, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_hunter"));
        meshes[Slot.Regalia].Add(Theme.ice, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_ice"));
        meshes[Slot.Regalia].Add(Theme.insect, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_insect"));
        meshes[Slot.Regalia].Add(Theme.chain, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_chain"));
        meshes[Slot.Regalia].Add(Theme.star, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_star"));
        meshes[Slot.Regalia].Add(Theme.princess, ResourceManager.Instance.GetResource<Mesh>("EveCustomization/eve_regalia_princess"));
    }

    /// <summary>
    /// Slot keys renderers and meshes, and Theme keys materials and each slot's meshes. A new value
    /// here needs entries in GetMaterials and GetMeshes, otherwise the dictionary lookups throw.
    /// </summary>
    public enum Slot { Head, Body, Regalia };
    public enum Theme { normal, nature, warrior, hunter, ice, insect, chain, star, princess };
}
