/*
 * Shows one-time fame hints. On each fame update outside endless mode, it picks every untriggered
 * hint whose fame threshold is at or below the highest fame among its factions and whose act list
 * is empty or names the active scene. It shows each one as a timed notification and marks it
 * triggered. SingleFireNotification pairs a generated guid with that flag, HintData exports the
 * pairs and SetHints restores them by guid.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class ProgressionHintDefinition : ITranslateable
{
    [Translateable(Description = "Title of the hint notification")]
    public string title;
    public float fame;
    public AICustomerPersona.Faction[] factions;
    public Sprite notificationImage;
    [Tooltip("Leave empty for any")]
    public string[] acts;
    [Translateable(Description = "Text of the hint notification")]
    public string text;
    public SingleFireNotification hintData;

    #region Translateable implementation
    public void Translate(string xml)
    {
        title = TranslationStore.Instance[xml + ".title"];
        text = TranslationStore.Instance[xml + ".text"];
    }

    public void Write(string xml, System.Xml.XmlWriter writer)
    {
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteComment("Progression hint");
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".title");
        writer.WriteString(title.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".text");
        writer.WriteString(text.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
    }
    #endregion
}

[Serializable]
public class SingleFireNotification
{
    [Sirenix.OdinInspector.ReadOnly]
    public string guid;
    [Sirenix.OdinInspector.ReadOnly]
    public bool hasTriggered;

    public SingleFireNotification()
    {
        // Each new instance gets a fresh guid, which SetHints later uses to match saved state to
        // definitions.
        guid = Guid.NewGuid().ToString();
    }
}

[ResourceSingleton]
public class ProgressionTutorials : MonoSingleton<ProgressionTutorials>
{
    [SerializeField]
    [Translateable]
    ProgressionHintDefinition[] Hints;

    ProgressionHintDefinition[] DefaultHints;
    public SingleFireNotification[] HintData
    {
        get
        {
            // Returned in the same order as Hints, holding the same hintData objects.
            return Hints.Select(v => v.hintData).ToArray();
        }
    }

    private void OnEnable()
    {
        // The listener is added each time the object is enabled, and OnDisable removes it.
        Player.Instance.OnFameUpdate.AddListener(CheckFame);
    }

    private void OnDisable()
    {
        Player.Instance.OnFameUpdate.RemoveListener(CheckFame);
    }

    /// <summary>
    /// Resets every hint so it can fire again.
    /// </summary>
    public void Clear()
    {
        foreach(var h in Hints)
        {
            h.hintData.hasTriggered = false;
        }
    }

    void CheckFame()
    {
        if (Player.Instance.IsEndlessMode)
            return;

        // The factions array must not be empty, because Max throws on an empty sequence. With fame
        // 0.5 and factions at 0.3 and 0.6, the maximum 0.6 meets it.
        var visit = Hints.Where(v => !v.hintData.hasTriggered)
            .Where(v => v.fame <= v.factions.Max(f => Player.Instance.GetFame(f)))
            .Where(v => v.acts == null || v.acts.Length == 0 || v.acts.Any(a => a.Equals(SceneManager.GetActiveScene().name))).ToArray();
        foreach(var v in visit)
        {
            StartCoroutine(UISystem.instance.speechManager.CreateTimedNotification(
                v.title, 
                v.text,
                v.text.Length * .13f + 3f, 
                InformationInstance.NotificationType.Info, 
                v.notificationImage,
                true).PlaySequence());
            v.hintData.hasTriggered = true;
        }
    }

    /// <summary>
    /// Any unknown hints will be lost
    /// </summary>
    /// <param name="hints"></param>
    public void SetHints(SingleFireNotification[] hints)
    {
        // Inner join on guid: definitions with no saved match are dropped, and duplicate saved
        // guids duplicate a definition. Each result keeps the definition's own guid and takes only
        // hasTriggered from the save.
        Hints = Hints.Join(hints, v => v.hintData.guid, j => j.guid, (v, j) => new ProgressionHintDefinition { fame = v.fame, factions = v.factions, acts = v.acts, notificationImage = v.notificationImage, title = v.title, text = v.text, hintData = new SingleFireNotification { guid = v.hintData.guid, hasTriggered = j.hasTriggered } }).ToArray();
    }

    /// <summary>
    /// Runs once at startup and calls Load.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        Load();
    }
}
