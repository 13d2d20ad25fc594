/*
 * The daily reward: the first main menu of each calendar day tells the player that the day's next
 * race pays a cash bonus, and the bonus waits (saved) until a race's results take it.
 */
using System;
using UnityEngine;

public class DailyRewardController
{
	/// <summary>
	/// Cash that the next race pays on top of its winnings, before the cash bonus items.
	/// </summary>
	public const int DAILY_REWARD = 500;

	private const string KEY_REWARD_DAY = "DAILY_REWARD_DAY";
	private const string KEY_REWARD_WAITING = "DAILY_REWARD_WAITING";

	/// <summary>
	/// On a day that has not had its reward, grants it and shows its popup, which calls onDone on
	/// target when closed, and answers true; on a day that had it, answers false.
	/// </summary>
	public static bool TryShowDailyRewardPopup(MonoBehaviour target, string onDone)
	{
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (PlayerPrefsExt.GetString(KEY_REWARD_DAY, string.Empty) == today)
		{
			return false;
		}
		PlayerPrefsExt.SetString(KEY_REWARD_DAY, today);
		PlayerPrefsExt.SetBool(KEY_REWARD_WAITING, true);
		PlayerPrefsExt.Save();

		PopUpController.INSTANCE.ShowInfoPopup(Language.Get("daily_reward_title"),
			String.Format(Language.Get("daily_reward_body"), PlayerProfile.ApplyCashBonus(DAILY_REWARD).ToString("N0")),
			target, onDone);
		return true;
	}

	/// <summary>
	/// Takes the waiting reward: the cash it pays (with the cash bonus items), or 0 when none waits.
	/// </summary>
	public static int TryConsumeReward()
	{
		if (!PlayerPrefsExt.GetBool(KEY_REWARD_WAITING, false))
		{
			return 0;
		}
		PlayerPrefsExt.SetBool(KEY_REWARD_WAITING, false);
		PlayerPrefsExt.Save();
		return PlayerProfile.ApplyCashBonus(DAILY_REWARD);
	}

	/// <summary>
	/// Tells that the race paid the day's reward; closing the popup calls onDone on target.
	/// </summary>
	public static void ShowRewardConsumedPopup(int reward, MonoBehaviour target, string onDone)
	{
		PopUpController.INSTANCE.ShowInfoPopup(Language.Get("daily_reward_title"),
			String.Format(Language.Get("daily_reward_consumed"), reward.ToString("N0")), target, onDone);
	}
}
