/*
 * Keeps the unlocked acts as bit flags in one PlayerPrefs integer and turns them into button
 * states. The first enable runs before Start; until the CheckedSteam bit is stored, it merges
 * completed Steam achievements into the flags. Each later enable only re-reads the flags to set
 * which act buttons can be clicked. Start wires each button to raise OnOptionSelected with its
 * scene name, shows the toggle only if the endless bit is set, and then deactivates the object.
 * The static UnlockAct sets bits as scenes are reached.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EndlessOptionTree : MonoBehaviour
{
	private void OnEnable()
	{
		this.UpdateInteraction();
	}

	private void UpdateInteraction()
	{
		// A missing key falls back to DefaultOptionFlags, which is 18 (EndlessUnlocked 2 plus
		// Act1_1 16).
		EndlessOptionTree.OptionFlags optionFlags = (EndlessOptionTree.OptionFlags)PlayerPrefs.GetInt(PrefsString, (int)EndlessOptionTree.DefaultOptionFlags);
		// The Steam merge runs only once. The CheckedSteam bit is stored even when a query fails
		// or nothing was achieved, so the merge is not repeated. For example, starting from 18,
		// setting CheckedSteam gives 19, and an achieved CompleteAct2_1 adds 32 for a total of 51.
		if ((optionFlags & EndlessOptionTree.OptionFlags.CheckedSteam) != EndlessOptionTree.OptionFlags.CheckedSteam)
		{
			optionFlags |= EndlessOptionTree.OptionFlags.CheckedSteam;
			foreach (AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags> pair in new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>[]
			{
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.CompleteAct1, EndlessOptionTree.OptionFlags.Act1_1),
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.CompleteAct2_1, EndlessOptionTree.OptionFlags.Act2_1),
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.CompleteAct2_2, EndlessOptionTree.OptionFlags.Act2_2),
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.CompleteAct3_1, EndlessOptionTree.OptionFlags.Act3_1),
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.CompleteAct3_2, EndlessOptionTree.OptionFlags.Act3_2),
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.CompleteAct3_3, EndlessOptionTree.OptionFlags.Act3_3),
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.CompleteAct3_4, EndlessOptionTree.OptionFlags.Act3_4),
				new AchievementUnlock<SteamIntegration.Achivement, EndlessOptionTree.OptionFlags>(SteamIntegration.Achivement.ReachEuphoria, EndlessOptionTree.OptionFlags.EndlessUnlocked)
			})
			{
				bool achieved;
				// A bit is added only when the query succeeds and the achievement is held.
				if (MonoSingleton<Player>.Instance.steam.GetUserAchievement(pair.achievement, out achieved) && achieved)
				{
					optionFlags |= pair.option;
				}
			}
			PlayerPrefs.SetInt(PrefsString, (int)optionFlags);
			PlayerPrefs.Save();
		}
		// Each act button is clickable only when its own bit is set; the toggle is handled in
		// Start instead.
		this.Act1_1.interactable = ((optionFlags & EndlessOptionTree.OptionFlags.Act1_1) == EndlessOptionTree.OptionFlags.Act1_1);
		this.Act2_1.interactable = ((optionFlags & EndlessOptionTree.OptionFlags.Act2_1) == EndlessOptionTree.OptionFlags.Act2_1);
		this.Act2_2.interactable = ((optionFlags & EndlessOptionTree.OptionFlags.Act2_2) == EndlessOptionTree.OptionFlags.Act2_2);
		this.Act3_1.interactable = ((optionFlags & EndlessOptionTree.OptionFlags.Act3_1) == EndlessOptionTree.OptionFlags.Act3_1);
		this.Act3_2.interactable = ((optionFlags & EndlessOptionTree.OptionFlags.Act3_2) == EndlessOptionTree.OptionFlags.Act3_2);
		this.Act3_3.interactable = ((optionFlags & EndlessOptionTree.OptionFlags.Act3_3) == EndlessOptionTree.OptionFlags.Act3_3);
		this.Act3_4.interactable = ((optionFlags & EndlessOptionTree.OptionFlags.Act3_4) == EndlessOptionTree.OptionFlags.Act3_4);
	}

	private void Start()
	{
		// Start runs once per component, so each listener is added only once. The strings match
		// the scene names that UnlockAct accepts.
		this.Act1_1.onClick.AddListener(delegate()
		{
			this.OnOptionSelected.Invoke("Act1.1");
		});
		this.Act2_1.onClick.AddListener(delegate()
		{
			this.OnOptionSelected.Invoke("Act2.1");
		});
		this.Act2_2.onClick.AddListener(delegate()
		{
			this.OnOptionSelected.Invoke("Act2.2");
		});
		this.Act3_1.onClick.AddListener(delegate()
		{
			this.OnOptionSelected.Invoke("Act3.1");
		});
		this.Act3_2.onClick.AddListener(delegate()
		{
			this.OnOptionSelected.Invoke("Act3.2");
		});
		this.Act3_3.onClick.AddListener(delegate()
		{
			this.OnOptionSelected.Invoke("Act3.3");
		});
		this.Act3_4.onClick.AddListener(delegate()
		{
			this.OnOptionSelected.Invoke("Act3.4");
		});
		// The default flags hold EndlessUnlocked, so on a fresh install the toggle is shown.
		this.Toggle.gameObject.SetActive(((OptionFlags)PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) & OptionFlags.EndlessUnlocked) == OptionFlags.EndlessUnlocked);
		// Hides the tree after setup. A later SetActive(true) fires OnEnable, which refreshes the
		// buttons.
		base.gameObject.SetActive(false);
	}

	public static void UnlockAct(string sceneName)
	{
		// Each case reads the stored flags, falling back to the defaults, and ORs in one bit; on a
		// fresh install "Act2.1" stores 18 | 32 = 50. CheckedSteam is left as stored.
		switch (sceneName)
		{
		case "Act1.1":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.Act1_1);
			break;
		case "Act2.1":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.Act2_1);
			break;
		case "Act2.2":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.Act2_2);
			break;
		case "Act3.1":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.Act3_1);
			break;
		case "Act3.2":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.Act3_2);
			break;
		case "Act3.3":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.Act3_3);
			break;
		case "Act3.4":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.Act3_4);
			break;
		// Finishing any of these four scenes sets the EndlessUnlocked bit.
		case "ActWin3.1":
		case "ActWin3.2":
		case "ActWin3.3":
		case "ActWin3.4":
			PlayerPrefs.SetInt(PrefsString, PlayerPrefs.GetInt(PrefsString, (int)DefaultOptionFlags) | (int)OptionFlags.EndlessUnlocked);
			break;
		// Unknown scene names return before Save, leaving the prefs untouched.
		default:
			return;
		}
		PlayerPrefs.Save();
	}

	private void Update()
	{
	}

	[SerializeField]
	private Button Act1_1;

	[SerializeField]
	private Button Act2_1;

	[SerializeField]
	private Button Act2_2;

	[SerializeField]
	private Button Act3_1;

	[SerializeField]
	private Button Act3_2;

	[SerializeField]
	private Button Act3_3;

	[SerializeField]
	private Button Act3_4;

	[SerializeField]
	private Button Toggle;

	public const string PrefsString = "Levels_Unlocked";

	/// <summary>
	/// Raised with the scene name of the clicked act button, in the same form UnlockAct takes.
	/// </summary>
	public readonly EndlessOptionTree.OptionEvent OnOptionSelected = new EndlessOptionTree.OptionEvent();

	/// <summary>
	/// The flags a fresh install starts with, the fallback value used with PlayerPrefs.GetInt.
	/// </summary>
	private const EndlessOptionTree.OptionFlags DefaultOptionFlags = EndlessOptionTree.OptionFlags.EndlessUnlocked | EndlessOptionTree.OptionFlags.Act1_1;

	public class OptionEvent : UnityEvent<string>
	{
	}

	/// <summary>
	/// Bit values are CheckedSteam 1, EndlessUnlocked 2 by implicit increment, then one bit per act
	/// from 16 to 1024; 4 and 8 are unassigned.
	/// </summary>
	private enum OptionFlags
	{
		CheckedSteam = 1,
		EndlessUnlocked,
		Act1_1 = 16,
		Act2_1 = 32,
		Act2_2 = 64,
		Act3_1 = 128,
		Act3_2 = 256,
		Act3_3 = 512,
		Act3_4 = 1024
	}
}
