/*
 * Two context-menu actions rewrite a script file under StreamingAssets in place. Both walk the
 * text one character at a time: after each '(' they copy through the next ',' and the next '{'
 * unchanged, then treat every double-quoted string up to the next ')' as text to rewrite. DoRobber
 * rewrites those strings locally by repeating consonants, while DoFetch runs the TranslateFile
 * coroutine, which posts each string to a web form through Translate and waits for the reply
 * before going on. The shared output field carries each reply from Translate back to
 * TranslateFile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Linq;


/// <summary>
/// Kind of defunct, but ports my scripts files to robberspeak
/// </summary>
public class Ubbidubbify : MonoBehaviour
{

    /// <summary>
    /// Written only by Translate: first the text it was given, then the extracted reply;
    /// TranslateFile reads it right after each Translate finishes.
    /// </summary>
    string output;

    public string scriptName = "Expressionist_Andy.lua";

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("Robberspeak")]
    public void DoRobber()
    {
        string path = Application.dataPath + @"/StreamingAssets/CES/pi-to/" + scriptName;

        string file = File.ReadAllText(path);

        string parsed = string.Empty;
        // Lower-case only; upper-case letters and vowels pass through unchanged.
        char[] consonants = new char[] { 'b', 'c', 'd', 'f', 'g', 'h', 'j', 'k', 'l', 'm', 'n', 'p', 'q', 'r', 's', 't', 'v', 'x', 'z' };
        using (CharEnumerator enumerator = file.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                parsed += enumerator.Current;
                if (enumerator.Current == '(')
                {
                    // more turns false at the end of the file, where there is no Current to add.
                    bool more;
                    while((more = enumerator.MoveNext()) && enumerator.Current!=',')
                    {
                        parsed += enumerator.Current;
                    }
                    if (more) parsed += enumerator.Current;
                    // The text between ',' and '{' is copied as it stands; quoted strings only
                    // start being rewritten after the '{'.
                    while ((more = enumerator.MoveNext()) && enumerator.Current != '{')
                    {
                        parsed += enumerator.Current;
                    }
                    if (more) parsed += enumerator.Current;
                    bool iterate = true;
                    // Runs until the first ')' outside a quoted string; a ')' inside quotes is
                    // taken by the inner loop and so never ends the block.
                    while (iterate && enumerator.MoveNext())
                    {
                        parsed += enumerator.Current;
                        switch (enumerator.Current)
                        {
                            case '\"':
                                string performingBlock = string.Empty;
                                // Each consonant is added, then 'o' and the consonant again: for
                                // "hi", 'h' gives "hoh" and 'i' gives "hohi".
                                while (enumerator.MoveNext() && enumerator.Current != '\"')
                                {
                                    performingBlock += enumerator.Current;
                                    if (consonants.Contains(enumerator.Current))
                                        performingBlock = performingBlock + "o" + enumerator.Current;
                                }
                                // The opening quote was already copied before the switch; this
                                // closes it, even if the file ended inside the string.
                                parsed += performingBlock + '\"';
                                
                                break;
                            case ')':
                                iterate = false;
                                break;
                        }
                    }
                }

            }
        }

        // Overwrites the source file, so running it twice rewrites the already rewritten strings
        // again.
        File.WriteAllText(path, parsed);

    }



    [ContextMenu("Ubidubi")]
    public void DoFetch()
    {
        string path = Application.dataPath + @"/StreamingAssets/CES/pi-to/" + scriptName;

        

        StartCoroutine(TranslateFile(path));
    }

    IEnumerator TranslateFile(string path)
    {
        string scriptText = File.ReadAllText(path);
        string parsed = string.Empty;
        using (CharEnumerator enumerator = scriptText.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                parsed += enumerator.Current;
                if (enumerator.Current == '(')
                {
                    bool more;
                    while ((more = enumerator.MoveNext()) && enumerator.Current != ',')
                    {
                        parsed += enumerator.Current;
                    }
                    if (more) parsed += enumerator.Current;
                    while ((more = enumerator.MoveNext()) && enumerator.Current != '{')
                    {
                        parsed += enumerator.Current;
                    }
                    if (more) parsed += enumerator.Current;
                    bool iterate = true;
                    while (iterate && enumerator.MoveNext())
                    {
                        parsed += enumerator.Current;
                        switch (enumerator.Current)
                        {
                            case '\"':
                                string performingBlock = string.Empty;
                                while (enumerator.MoveNext() && enumerator.Current != '\"')
                                {
                                    performingBlock += enumerator.Current;
                                }
                                // Waiting here keeps one request at a time, which the shared
                                // output field needs; the file is written only once every string
                                // has come back.
                                yield return StartCoroutine(Translate(performingBlock));
                                // If a reply has no match, output keeps the string as it was.
                                parsed += output + '\"';
                                break;
                            case ')':
                                iterate = false;
                                break;
                        }
                    }
                }

            }
        }

        

        // Like DoRobber, this writes over the file it read.
        File.WriteAllText(path, parsed);

    }



    IEnumerator Translate(string text)
    {
        output = text;
        WWWForm form = new WWWForm();
        form.AddField("text", text);
        form.AddField("into.x", 49);
        form.AddField("into.y", 23);


        // Yielding the request makes the coroutine resume once the reply has arrived.
        using (WWW www = new WWW("http://pbskids.org/cgi-registry/zoom/ubbidubbi.cgi", form))
        {
            yield return www;

            string match = "<textarea name=\"text\" rows=\"9\" cols=\"45\" wrap=\"virtual\" class=\"bgltgrn\" style=\"width:290px;\">";
            using (CharEnumerator str = www.text.GetEnumerator())
            {
                while (str.MoveNext())
                {
                    bool containsMatch = true;
                    using (CharEnumerator mat = match.GetEnumerator())
                    {
                        // Each matching character moves str on, so after a full match str.Current
                        // is the first character after the marker; on a mismatch the outer loop
                        // moves on by one from where comparing stopped.
                        while (containsMatch && mat.MoveNext())
                        {
                            if (str.Current == mat.Current)
                            {
                                str.MoveNext();
                            }
                            else
                            {
                                containsMatch = false;
                            }
                        }
                    }
                    if (containsMatch)
                    {
                        // The reply text runs from here up to the next '<'; if the marker occurs
                        // more than once, the last one found sets output.
                        string newText = str.Current.ToString();
                        // Keep appending until < reached
                        while (str.MoveNext() && str.Current != '<')
                        {
                            newText += str.Current;
                        }
                        Debug.Log(newText);
                        output = newText;
                    }
                }
            }

        }
    }












}
