/*
 * Fills a win screen from a WinUIConfiguration and offers one or two choice buttons whose
 * visibility follows their requirement checks every frame. WinUIConfiguration also moves its title
 * and image text to and from translation XML, keyed by a prefix. A Display call styles the panel,
 * stores the button settings and adds click listeners that run the chosen action, fire onComplete
 * and then clear its listeners. Hide removes the button listeners and pops the UI panel state.
 * While the panel is enabled, the main character, if one is found, is held by a pushed HoldState
 * objective.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

[Serializable]
public class WinUIConfiguration : ITranslateable
{
    [Translateable]
    public string title;
    [HideInInspector]
    public string content;
    [Translateable, TextArea]
    public string imageText;
    [HideInInspector]
    public Texture painting;
    [HideInInspector]
    public bool isPortrait;
    public Sprite background;
    public int imageIndex;

    /// <summary>
    /// Reads both translatable fields under the given prefix, so prefix a.b reads a.b.title and
    /// a.b.imageText; content is left as it is.
    /// </summary>
    public void Translate (string xml)
    {
        title = MonoSingleton<TranslationStore>.Instance [xml + ".title"];
        imageText = MonoSingleton<TranslationStore>.Instance [xml + ".imageText"];
    }

    /// <summary>
    /// Writes a comment and then one field element for each key Translate reads, with angle
    /// brackets in the text turned into square ones. A null title or imageText throws here.
    /// </summary>
    public void Write (string xml, System.Xml.XmlWriter writer)
    {
        writer.WriteWhitespace (Environment.NewLine + "\t");
        writer.WriteComment ("Transition text for " + GetType ().Name);

        writer.WriteWhitespace (Environment.NewLine + "\t");
        writer.WriteStartElement ("field");
            writer.WriteAttributeString ("id", xml + ".title");
            writer.WriteString (title.Replace ('<', '[').Replace ('>',']'));
        writer.WriteEndElement ();

        writer.WriteWhitespace (Environment.NewLine + "\t");
        writer.WriteStartElement ("field");
            writer.WriteAttributeString ("id", xml + ".imageText");
            writer.WriteString (imageText.Replace ('<', '[').Replace ('>',']'));
        writer.WriteEndElement ();
    }
}

public class WinUI : MonoBehaviour
{
    [SerializeField]
    Text title;
    [SerializeField]
    Text content;
    [SerializeField]
    Text imageText;
    [SerializeField]
    Image background;
    [SerializeField]
    GameObject[] images;
    [SerializeField]
    RawImage portrait;
    [SerializeField]
    Button leftButton;
    [SerializeField]
    Button rightButton;
    [SerializeField]
    Button closeButton;

    ButtonSettings leftButtonSettings;
    ButtonSettings rightButtonSettings;

    /// <summary>
    /// Listeners are cleared after each completion, so they must be added again for every display.
    /// </summary>
    public readonly UnityEvent<WinUI> onComplete = new OnCompleteEvent();

    public class ButtonSettings
    {
        public Func<bool> requirements { get; set; }
        public string text { get; set; }
        public UnityAction onClick { get; set; }
    }

    public class OnCompleteEvent : UnityEvent<WinUI>
    {

    }

    /// <summary>
    /// Returns the left button when it is active and interactable, otherwise the right one, even if
    /// the right one is hidden.
    /// </summary>
    public Button actionButton
    {
        get
        {
            if (leftButton.isActiveAndEnabled && leftButton.interactable)
            {
                return leftButton;
            }
            else
            {
                return rightButton;
            }
        }
    }


    void Awake ()
    {
        closeButton.onClick.AddListener (Hide);
    }

    public void Style (WinUIConfiguration config)
    {
        title.text = config.title;
        content.text = config.content;
        imageText.text = config.imageText;

        foreach (GameObject go in images)
        {
            go.SetActive (false);
        }

        // imageIndex chooses the single image left active and must be in range, or the indexing
        // throws. Index 0 is the portrait slot that shows the painting.
        images [config.imageIndex].SetActive (true);
        if (config.imageIndex == 0)
        {
            portrait.texture = config.painting;
            
            // Portrait paintings keep the identity rotation; the others take the rotation from
            // Painting.LandscapeRotator.
            if (config.isPortrait)
            {
                portrait.transform.rotation = Quaternion.identity;
            }
            else
            {
                portrait.transform.rotation = Painting.LandscapeRotator;
            }
        }
    }

    public void DisplayDoubleOption (WinUIConfiguration config, ButtonSettings leftButtonSettings, ButtonSettings rightButtonSettings)
    {
        Style (config);

        // Turned on here; CheckRequirements at the end decides whether it stays visible.
        leftButton.gameObject.SetActive (true);

        this.leftButtonSettings = leftButtonSettings;
        this.rightButtonSettings = rightButtonSettings;

        leftButton.GetComponentInChildren<Text>().text = leftButtonSettings.text;
        rightButton.GetComponentInChildren<Text>().text = rightButtonSettings.text;

        // Only Hide removes these listeners, so Hide must run before another Display call or one
        // click will run several actions.
        leftButton.onClick.AddListener (() => {
            leftButtonSettings.onClick();

            // The chosen action runs first, then onComplete fires once and its listeners are
            // dropped.
            onComplete.Invoke(this);
            onComplete.RemoveAllListeners();
        });

        rightButton.onClick.AddListener (() => {
            rightButtonSettings.onClick();

            onComplete.Invoke(this);
            onComplete.RemoveAllListeners();
        });

        // Run at once so the buttons are correct before the first Update.
        CheckRequirements();
    }

    public void DisplaySingleOption (WinUIConfiguration config, ButtonSettings buttonSettings)
    {
        Style (config);

        // leftButtonSettings is cleared, so settings from an earlier double display do not re-enable
        // the left button in CheckRequirements.
        leftButton.gameObject.SetActive (false);
        this.leftButtonSettings = null;
        this.rightButtonSettings = buttonSettings;

        rightButton.GetComponentInChildren<Text>().text = rightButtonSettings.text;

        rightButton.onClick.AddListener (() => {
            rightButtonSettings.onClick();

            onComplete.Invoke(this);
            onComplete.RemoveAllListeners();
        });

        CheckRequirements();
    }

    void OnEnable ()
    {
        // The character found here is held for as long as the panel stays enabled; OnDisable
        // releases it.
        MainCharacterController mainChar = FindObjectOfType<MainCharacterController> ();

        if (mainChar)
            mainChar.GetComponent<AgentActionSystem> ().PushObjective (new HoldState ());
    }

    void OnDisable ()
    {
        MainCharacterController mainChar = FindObjectOfType<MainCharacterController> ();

        // Stops whatever objective is current, which is the pushed HoldState when nothing else was
        // pushed meanwhile.
        if (mainChar)
            mainChar.GetComponent<AgentActionSystem> ().StopCurrentObjective (true);
    }

    void Update ()
    {
        // Rechecked every frame, so a button appears or disappears as soon as its condition
        // changes.
        CheckRequirements();
    }

    void CheckRequirements ()
    {
        // Null settings leave that button as it is; non-null settings must have a requirements
        // function, or the call throws.
        if (leftButtonSettings != null)
        {
            leftButton.gameObject.SetActive(leftButtonSettings.requirements());
        }

        if (rightButtonSettings != null)
        {
            rightButton.gameObject.SetActive(rightButtonSettings.requirements());
        }
    }

    public void Hide ()
    {
        // Clearing both buttons here keeps the listeners of one display from carrying over into
        // the next.
        leftButton.onClick.RemoveAllListeners ();
        rightButton.onClick.RemoveAllListeners ();

        UISystem.instance.PopPanelState ();
    }

    /// <summary>
    /// An empty state, used only as the objective that holds the character while the panel is open.
    /// </summary>
    public class HoldState : AgentActionSystem.State { }
}
