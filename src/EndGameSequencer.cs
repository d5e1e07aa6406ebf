/*
 * Runs the end-of-game screen. Start unlocks this scene's act and awards the all-endings
 * achievement when all four act-three completion achievements are held. It then starts a coroutine
 * that fades in the credits panel, plays the epilogue text and the credits, and can load the main
 * scene. Escape toggles the game menu over the screen. Disabling the component resets the credits
 * panel to its defaults.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndGameSequencer : MonoBehaviour
{
    [SerializeField]
    bool skipCredits;

    [SerializeField]
    bool useCustomBackgroundColor;

    [SerializeField]
    Color backgroundColor;

    [SerializeField]
    bool useCustomEpilogueColor;

    [SerializeField]
    Color epilogueColor;

    [SerializeField]
    [Translateable]
    EndScreenTextSequencePart[] epilogueText;

    [SerializeField]
    bool autoTransition = false;
    [SerializeField]
    float backgroundFadeDuration = 0.8f;

    [SerializeField]
    float autoTransitionWaitTime = 15;

    void Start()
    {
       
        // The scene's own name is used as the act key.
        EndlessOptionTree.UnlockAct(gameObject.scene.name);

        var steam = MonoSingleton<Player>.Instance.steam;
        bool completedAct3_1;
        bool completedAct3_2;
        bool completedAct3_3;
        bool completedAct3_4;
        // With && evaluation, any failed query skips the award, and the out values are read only
        // after all four queries succeed.
        if(
            steam.GetUserAchievement(SteamIntegration.Achivement.CompleteAct3_1, out completedAct3_1) &&
            steam.GetUserAchievement(SteamIntegration.Achivement.CompleteAct3_2, out completedAct3_2) &&
            steam.GetUserAchievement(SteamIntegration.Achivement.CompleteAct3_3, out completedAct3_3) &&
            steam.GetUserAchievement(SteamIntegration.Achivement.CompleteAct3_4, out completedAct3_4))
        {
            if(completedAct3_1 && completedAct3_2 && completedAct3_3 && completedAct3_4)
            {
                steam.SetUserAchievement(SteamIntegration.Achivement.DiscoverAllEndings);
            }
        }

        StartCoroutine(Sequence());
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Tests the GAME_MENU bit of the panel flags; when it is set, popping closes the menu,
            // otherwise the menu is pushed together with an overlay.
            if ((UISystem.instance.panelStates & UISystem.Panel.GAME_MENU) == UISystem.Panel.GAME_MENU)
            {
                UISystem.instance.PopPanelState();
            }
            else
            {
                UISystem.instance.PushPanelState(UISystem.Panel.GAME_MENU | UISystem.Panel.OVERLAY);
            }
        }
    }

    private void OnDisable()
    {
        // Resets the panel only while a UISystem instance still exists.
        if (UISystem.instance != null)
        {
            UISystem.instance.GetPanel<CreditsUI>(UISystem.Panel.CREDITS, false).SetDefaults();
        }
    }

    IEnumerator Sequence()
    {
        UISystem.instance.PushPanelState(UISystem.Panel.CREDITS);
        CreditsUI creditsUi = UISystem.instance.GetPanel<CreditsUI>(UISystem.Panel.CREDITS, true);

        if(useCustomBackgroundColor)
        {
            creditsUi.FadeIn(backgroundColor, backgroundFadeDuration);
        }
        else
        {
            creditsUi.FadeIn(backgroundFadeDuration);
        }

        // Waits out the background fade so the epilogue starts on the fully faded background.
        yield return new WaitForSeconds(backgroundFadeDuration);

        // An empty epilogue array goes straight to the credits.
        if(epilogueText.Length > 0)
        {
            if(useCustomEpilogueColor)
            {
                yield return creditsUi.PlayEpilogueSequence(epilogueText, epilogueColor);
            }
            else
            {
                yield return creditsUi.PlayEpilogueSequence(epilogueText);
            }
        }
        
        if(!skipCredits)
        {
            yield return creditsUi.PlayCreditsSequence();
        }


        // With autoTransition off the coroutine simply ends and the credits panel stays up.
        if(autoTransition)
        {
            yield return new WaitForSeconds(autoTransitionWaitTime);
            // Waits a fixed time after the credits before loading the main scene.
            SceneTransitioner.LoadScene("main", 0.35f);
        }

    }
}
