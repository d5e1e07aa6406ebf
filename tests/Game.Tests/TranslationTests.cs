/*
 * Checks the translation store. Picking a language in a LanguageDropdown retranslates a built
 * tree: private strings on AgentSpawner, the names in its expense list, and a UI Text bound by
 * xmlName. Picking English restores the originals. The chosen language is kept in the data folder
 * across boots, and an unknown stored key falls back to en-gb. Keys from GetXmlString join the
 * scene, the root's name, the path below the root, the type and the field.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TranslationTests
{
    [Fact]
    public void Choosing_a_language_translates_the_tree_and_is_kept_across_boots()
    {
        string folder = Sandbox.NewFolder();
        Sandbox.Run(folder, typeof(TranslationTests), nameof(Switch));
        // The runs share one folder. Switch leaves garvivik chosen, so the next boot must find it.
        // ForgetLanguage then stores an unknown key, and the last boot comes back to en-gb.
        Sandbox.Run(folder, typeof(TranslationTests), nameof(Language), "garvivik");
        Sandbox.Run(folder, typeof(TranslationTests), nameof(ForgetLanguage));
        Sandbox.Run(folder, typeof(TranslationTests), nameof(Language), "en-gb");
    }

    [Fact]
    public void Keys_name_the_scene_the_root_the_path_below_it_the_type_and_the_field_and_brackets_read_as_tags() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(TranslationTests), nameof(Keys));

    /// <summary>
    /// sceneSource Act1.1 and sourceName Act make the tree take keys as if it sat in Act1.1 under a
    /// root named Act, such as Act1.1.Act.AgentSpawner.taxAlertText.
    /// </summary>
    const string Tree = @"{ 'name': 'Act', 'components': [ { 'type': 'TranslateObjectTreeOnLoad', 'sceneSource': 'Act1.1', 'sourceName': 'Act', 'overrideSceneSource': true },
        { 'type': 'AgentSpawner', 'playerExpenses': [ { 'name': 'Rent', 'amount': 100 }, { 'name': 'Wine', 'amount': 40 } ] } ],
      'children': [ { 'name': 'Title', 'components': [ { 'type': 'TranslateableUIText', 'xmlName': 'Resources.SceneTransitioner.SceneTransitioner.transitionText.[0].title' } ] },
        { 'name': 'Languages', 'components': [ { 'type': 'LanguageDropdown' } ] } ] }";

    /// <summary>
    /// Reads a non-public instance string field of the spawner by reflection.
    /// </summary>
    static string Field(AgentSpawner spawner, string name) =>
        (string)typeof(AgentSpawner).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spawner);

    static void Switch()
    {
        Game.Boot();
        var root = Game.Build(Tree);
        // One 1/30 s frame lets the tree's components run before any text is read.
        EngineLoop.Frame(1f / 30f);
        var spawner = root.GetComponent<AgentSpawner>();
        var title = root.transform.Find("Title").GetComponent<Text>();
        var dropdown = root.GetComponentInChildren<Dropdown>();
        // ListedTexts is added only after the load-time pass and has no keys in either language,
        // so its lists must stay "Rent".
        var listed = root.AddComponent<ListedTexts>();
        Assert.Equal("Economy", Field(spawner, "taxAlertTitle"));
        Assert.Equal("Act I", title.text);

        dropdown.value = dropdown.options.FindIndex(o => o.text == "Garvivik");
        Assert.Equal("Économie", Field(spawner, "taxAlertTitle"));
        // The translated text comes back with a bold tag, the same value the Keys test reads
        // straight from the store.
        Assert.Equal("<b>Bills inbound!</b>", Field(spawner, "taxAlertText"));
        Assert.Equal("Loyer", spawner.playerExpenses[0].name);
        Assert.Equal("Acte I", title.text);
        // Texts in lists, with no key in the language, keep their text.
        Assert.Equal(new[] { "Rent" }, listed.lines);
        Assert.Equal(new[] { "Rent" }, listed.nested.lines);
        Game.AssertNoErrors();

        dropdown.value = dropdown.options.FindIndex(o => o.text == "English");
        Assert.Equal("Economy", Field(spawner, "taxAlertTitle"));
        Assert.Equal("Rent", spawner.playerExpenses[0].name);
        Assert.Equal("Act I", title.text);

        // Garvivik is chosen last so that it is the language the next boot in this folder finds.
        dropdown.value = dropdown.options.FindIndex(o => o.text == "Garvivik");
        EngineLoop.Shutdown();
    }

    static void Language(string key)
    {
        Game.Boot();
        Assert.Equal(key, TranslationStore.Instance.currentKey);
    }

    static void ForgetLanguage()
    {
        // Writes the Language preference directly with a key the store does not know. Save flushes
        // it so the next load sees it.
        PlayerPrefs.SetString("Language", "klingon");
        PlayerPrefs.Save();
    }

    static void Keys()
    {
        Game.Boot();
        var root = Game.Build("{ 'name': 'UI', 'children': [ { 'name': 'Panel', 'children': [ { 'name': 'Title' } ] } ] }");
        var field = typeof(SpeechBubbleManager).GetField("transactionTitle");
        // For the root itself the path part is empty, giving Menu.UI plus type and field. For
        // Panel/Title the path Panel.Title is inserted between them.
        Assert.Equal("Menu.UI.SpeechBubbleManager.transactionTitle", TranslationStore.GetXmlString(root.transform, field, "Menu", "UI"));
        Assert.Equal("Menu.UI.Panel.Title.SpeechBubbleManager.transactionTitle",
            TranslationStore.GetXmlString(root.transform.Find("Panel/Title"), field, "Menu", "UI"));
        Assert.Equal("<b>Bills inbound!</b>", TranslationStore.Instance["Act1.1.Act.AgentSpawner.taxAlertText"]);
        // A missing key returns an empty string rather than throwing.
        Assert.Equal("", TranslationStore.Instance["No.Such.Key"]);
    }
}

/// <summary>A component whose translatable texts sit in lists, one of them inside a nested object.</summary>
public class ListedTexts : MonoBehaviour
{
    [Translateable] public List<string> lines = new List<string> { "Rent" };
    [Translateable] public Nested nested = new Nested();

    public class Nested
    {
        [Translateable] public List<string> lines = new List<string> { "Rent" };
    }
}
