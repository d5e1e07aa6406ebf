/*
 * Holds translatable introduction text and runs a timed tutorial for a new game. When the game is
 * not loading from a save, it waits seven seconds and, if the easel has not been entered, shows a
 * hint. Expanding the hint shows guide arrows, and using the easel cancels it. Half a day later it
 * shows a timed register notification if the register accepts a highlight. IntroductionInfo stores
 * each title, text and image and reads and writes its strings through TranslationStore ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[Serializable]
public class IntroductionInfo : ITranslateable
{
    [Translateable]
    public string title;
    [Translateable]
    public string text;
    public Sprite image;

    #region Translateable implementation
    /// <summary>
    /// Looks up the id prefix plus ".title" and ".text"; for a prefix X the keys are X.title and
    /// X.text, the same ids Write emits.
    /// </summary>
    public void Translate(string xml)
    {
        title = TranslationStore.Instance[xml + ".title"];
        text = TranslationStore.Instance[xml + ".text"];
    }

    public void Write(string xml, System.Xml.XmlWriter writer)
    {
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteComment("Transition text for " + this.GetType().Name);
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".title");
        // Angle brackets become square brackets in the written text, so "<b>" is stored as "[b]".
        writer.WriteString(title.Replace('>', ']').Replace('<', '['));
        writer.WriteEndElement();
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".text");
        writer.WriteString(text.Replace('>', ']').Replace('<', '['));
        writer.WriteEndElement();
    }
    #endregion
}

public class GameIntroductor : MonoBehaviour
{
    [SerializeField]
    [Translateable]
    private IntroductionInfo easelIntroduction;
    [SerializeField]
    [Translateable]
    private IntroductionInfo registerIntroduction;
    [SerializeField]
    [Translateable]
    private IntroductionInfo scrollHint;

    [SerializeField]
    private TutorialArrows arrows;
    [SerializeField]
    private InteractableEasel easel;

    private void Awake()
    {
        // Only a new game runs the tutorial; the arrows are hidden in both cases.
        if ( !Player.Instance.ShouldInitializeFromSave )
        {
            // Start new game
            StartCoroutine( TutorialSequence( ) );
        }

        // hide the arrow
        arrows.gameObject.SetActive(false);
    }

    private void Update( )
	{
	}

    IEnumerator TutorialSequence( )
    {
        yield return new WaitForSeconds(7f);

        if(!easel.hasBeenEntered)
        { 
            NotificationInstance notification = UISystem.instance.speechManager.CreateTutorialNotification(easelIntroduction.title, easelIntroduction.text, InformationInstance.NotificationType.Info, easelIntroduction.image);
            (notification as InformationInstance).Hint();
            // Arrows appear only once the player expands the hint.
            notification.onExpand.AddListener( () =>
            {
                if ( arrows )
                    arrows.gameObject.SetActive(true);
                else
                    Debug.LogError("Arrows in game introductor is null");
            } );
            // Using the easel cancels the hint and hides the arrows. It then removes all listeners
            // from the easel's event, including ones added elsewhere.
            easel.onPlayerInteract.AddListener( ( ) =>
            {
                notification.Cancel( );
                arrows.gameObject.SetActive(false);
                easel.onPlayerInteract.RemoveAllListeners( );
            } );

            notification.StartCoroutine(notification.PlaySequence());
        }
        
        // The register hint comes half a day-cycle length after the easel check, whether or not
        // the easel hint was shown.
        yield return new WaitForSeconds(DayCycle.instance.dayLengthInSeconds * 0.5f);
        
        var interactable = FindObjectOfType<InteractableRegister>();
        if (interactable.DoHighlight())
        {
            var register = UISystem.instance.speechManager.CreateTimedNotification(
                registerIntroduction.title, 
                registerIntroduction.text,registerIntroduction.text.Length * 0.71f, 
                InformationInstance.NotificationType.Info, 
                registerIntroduction.image, true);
            
            register.autoExpand = true;
            StartCoroutine(register.PlaySequence());
        }
    }
}
