/*
 * Fills four quest rows: global slots 1 to 3 go to rows 0 to 2, and social slot 1 goes to row 3.
 * OnEnable refreshes completion and free slots for both quest sets and draws every row with the
 * quest icon. Update redraws the three global rows each frame, appends a countdown for a slot
 * whose quest ID is 0, and refills slots once that countdown has passed. The four UI lists are
 * parallel and indexed by row, so each needs at least four entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Soldevia;
using Image = UnityEngine.UI.Image;

public class QuestsMenu : Menu {

	public List<Text> questTitles;
	public List<Text> questDescriptions;
	public List<Image> questIcons;
	public List<Image> progressBars;
	public List<Text> progressBarsNumerals;

	private Sprite questIcon;

	void Update()
	{
		GlobalQuests quests = GlobalQuests.GetInstance();
		
		for( int i = 1; i <= 3; i++ )
		{
			Quest quest = quests.GetQuestFromSlot( i );

			string progress = quest.ID == Quest.NO_QUEST ? string.Empty : quest.CurrentProgress + " - " + quest.TargetProgress;
			string cooldown = string.Empty;

			if( quest.ID.Equals( 0 ) )
			{
				// The cooldown is stored as DateTime.ToBinary text and must parse as a long. When
				// it is empty, lastDate stays MinValue, so the target lies in the past and the
				// slot is refilled at once.
				string savedCoolingDown = Soldevia.PlayerPrefs.GetQuestCooldown( quest.Prefix, i );
				DateTime lastDate = DateTime.MinValue;
				DateTime now = System.DateTime.Now;

				if( savedCoolingDown.Length > 0 )
				{
					lastDate = DateTime.FromBinary( Convert.ToInt64( savedCoolingDown ) );
				}

				// With 30 minutes, a start at 10:00 and now at 10:20, the target is 10:30 and the
				// row shows 00:10:00; whole days are not shown.
				DateTime targetDate = lastDate.AddMinutes( quests.minMinutesSinceLastQuest );
				TimeSpan elapsedTime = targetDate.Subtract( now );;

				cooldown = "\n" + string.Format( "{0:D2}:{1:D2}:{2:D2}", elapsedTime.Hours, elapsedTime.Minutes, elapsedTime.Seconds );
				
				if( targetDate < System.DateTime.Now ) // Cooldown has passed
				{
					quests.CheckFreeQuestSlots();
					quest = quests.GetQuestFromSlot( i );	
					
					progress = quest.ID == Quest.NO_QUEST ? string.Empty : quest.CurrentProgress + " - " + quest.TargetProgress;

					cooldown = string.Empty;
				}
			}

			// Passing a null icon keeps the sprite that OnEnable set.
			SetQuest( i - 1, quest.Title, quest.Description + cooldown, null, quest.PercentageProgress, progress );
		}
	}



	void Awake()
	{
		questIcon = Resources.Load<Sprite>( "Textures/Quest" );
	}

	void OnEnable() 
	{
		GlobalQuests quests = GlobalQuests.GetInstance();
		SocialQuests socialQuests = SocialQuests.GetInstance();
		
		quests.CheckCompletedQuests();
		quests.CheckFreeQuestSlots();
		
		socialQuests.CheckCompletedQuests();
		socialQuests.CheckFreeQuestSlots();
		
		for( int i = 1; i <= 3; i++ )
		{
			Quest quest = quests.GetQuestFromSlot( i );
			
			string progress = quest.ID == Quest.NO_QUEST ? string.Empty : quest.CurrentProgress + " / " + quest.TargetProgress;

			SetQuest( i - 1, quest.Title, quest.Description, questIcon, quest.PercentageProgress, progress );
		}
		
		for( int i = 1; i <= 1; i++ )
		{
			Quest quest = socialQuests.GetQuestFromSlot( i );
			
			string progress = quest.ID == Quest.NO_QUEST ? string.Empty : quest.CurrentProgress + " / " + quest.TargetProgress;
			
			// i + 2 places the single social slot in row 3.
			SetQuest( i + 2, quest.Title, quest.Description, questIcon, quest.PercentageProgress, progress );
		}
	}

	public void SetQuest( int questNumber, string title, string description, Sprite icon, float progress, string progressNumeral )
	{
		questTitles[ questNumber ].text = title;
		questDescriptions[ questNumber ].text = description;
		
		if( icon != null )
		{
			questIcons[ questNumber ].sprite = icon;
		}
		
		// Image.fillAmount is clamped to 0..1, so progress is expected as a fraction.
		progressBars[ questNumber ].fillAmount = progress;
		progressBarsNumerals[ questNumber ].text = progressNumeral;
	}

	public void SetQuestProgress( int questNumber, float progress, string progressNumeral )
	{
		progressBars[ questNumber ].fillAmount = progress;
		progressBarsNumerals[ questNumber ].text = progressNumeral;
	}
}
