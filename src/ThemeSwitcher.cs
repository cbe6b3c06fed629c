/*
 * Picks the theme the track builder uses next and returns the distance until the next switch.
 * SwitchTheme first asks the loaded level for a theme. If the level gives none, infinite and
 * challenge levels cycle through infinityThemeOrder and insert JapanTemple between two outside
 * themes by saving the cycled theme in ForcedNextThemeToBuild; other levels fall back to the
 * level's own list. ThemeFromThemeType resolves types against the list passed to the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThemeSwitcher : ISeedable
{
	/// <summary>
	/// Distance SwitchTheme normally returns; it returns 0 instead when a temple is inserted.
	/// </summary>
	private const float THEME_CHANGE_INTERVAL = 8000f;

	private readonly Theme.ThemeType[] infinityThemeOrder = new Theme.ThemeType[5]
	{
		Theme.ThemeType.JapanNature,
		Theme.ThemeType.JapanTemple,
		Theme.ThemeType.JapanGarden,
		Theme.ThemeType.JapanWater,
		Theme.ThemeType.JapanDream
	};

	private int currentInfinityThemeIndex;

	private List<Theme> themeList;

	private LevelDecoder.LevelType levelType;

	public Theme CurrentThemeToBuild { get; private set; }

	public Theme ForcedNextThemeToBuild { get; private set; }

	public ThemeSwitcher(LevelDecoder.LevelType levelType, List<Theme> themeList, List<Theme.ThemeType> unlockedThemeTypes)
	{
		this.levelType = levelType;
		this.themeList = themeList;
		CurrentThemeToBuild = null;
		currentInfinityThemeIndex = 0;
	}

	public void SetSeed(int seed)
	{
	}

	/// <summary>
	/// Linear search; logs an error and returns null when the type is not in themeList.
	/// </summary>
	public Theme ThemeFromThemeType(Theme.ThemeType themeType)
	{
		foreach (Theme theme in themeList)
		{
			if (theme.Type.Equals(themeType))
			{
				return theme;
			}
		}
		Debug.LogError("Wanted theme wasn't found");
		return null;
	}

	public float SwitchTheme(int nextTrackNumber)
	{
		Theme.ThemeType themeType = LevelDecoder.Loader.levelToLoad.GetNextTheme(nextTrackNumber);
		float num = -1f;
		if (themeType == Theme.ThemeType.None)
		{
			if (CurrentThemeToBuild == null)
			{
				if (levelType == LevelDecoder.LevelType.Infinite || levelType == LevelDecoder.LevelType.Challenge)
				{
					themeType = infinityThemeOrder[0];
				}
				else if (LevelDecoder.Loader.levelToLoad.themesToUse.Count > 0)
				{
					themeType = LevelDecoder.Loader.levelToLoad.themesToUse[0];
				}
				else
				{
					themeType = Theme.ThemeType.JapanNature;
				}
			}
			else if (levelType == LevelDecoder.LevelType.Infinite || levelType == LevelDecoder.LevelType.Challenge)
			{
				if (ForcedNextThemeToBuild != null && ForcedNextThemeToBuild.Type != Theme.ThemeType.None)
				{
					// themeType stays None here, so the assignment below does not overwrite the
					// forced theme.
					CurrentThemeToBuild = ForcedNextThemeToBuild;
					ForcedNextThemeToBuild = null;
				}
				else
				{
					themeType = GetNextInfiniteTheme(CurrentThemeToBuild.Type);
					// When two outside themes would follow each other, a temple is built now with
					// interval 0, and the cycled theme is kept for the next call.
					if (CurrentThemeToBuild.IsOutsideTheme() && Theme.IsOutsideTheme(themeType))
					{
						ForcedNextThemeToBuild = ThemeFromThemeType(themeType);
						themeType = Theme.ThemeType.JapanTemple;
						num = 0f;
					}
				}
			}
			else
			{
				themeType = LevelDecoder.Loader.levelToLoad.GetNextTheme(nextTrackNumber);
			}
		}
		if (themeType != Theme.ThemeType.None)
		{
			CurrentThemeToBuild = ThemeFromThemeType(themeType);
		}
		if (num == -1f)
		{
			num = THEME_CHANGE_INTERVAL;
		}
		return num;
	}

	/// <summary>
	/// Ignores current and advances the stored index, wrapping to 0 after the last entry; the first
	/// call returns JapanTemple because the index starts at 0.
	/// </summary>
	private Theme.ThemeType GetNextInfiniteTheme(Theme.ThemeType current)
	{
		currentInfinityThemeIndex++;
		if (currentInfinityThemeIndex == infinityThemeOrder.Length)
		{
			currentInfinityThemeIndex = 0;
		}
		return infinityThemeOrder[currentInfinityThemeIndex];
	}
}
