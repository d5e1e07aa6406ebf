/*
 * A Text that passes whatever doesn't fit to nextBox, so overflow can flow across a chain of
 * boxes, and that can type its own text in word by word. After each rebuild, a callback is queued
 * and run on the next Update. It copies the characters beyond characterCountVisible into nextBox.
 * Fill does the same immediately and recurses down a chain of TextTruncators.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class TextTruncator : Text
{
	public UnityEngine.UI.Text nextBox;
	public bool isSource;
	public Action onRedraw;

	public void Fill()
	{
		if(nextBox != null)
		{
			// With 120 characters of which 80 are visible, nextBox receives characters 80 to 119.
			nextBox.text = text.Substring(cachedTextGenerator.characterCountVisible);
			nextBox.SetAllDirty();
			// The exact type check means subclasses of TextTruncator are not recursed into.
			if(nextBox.GetType() == typeof(TextTruncator))
			{
				(nextBox as TextTruncator).Fill();
			}
		}
	}

	protected override void Awake()
	{
		if(isSource)
		{
			StartCoroutine(WriteText());
		}
	}

    /// <summary>
    /// Clears the text and adds it back one space-separated word at a time, pausing a random 7 to
    /// 22 ms between words. Each word is followed by a space, so "hi there" appears as "hi " and
    /// then "hi there ", ending with an extra space.
    /// </summary>
    IEnumerator WriteText()
    {
        string toWrite = text;
        text = string.Empty;
        CharEnumerator chars = toWrite.GetEnumerator();
        while (chars.MoveNext())
        {
            string word = chars.Current.ToString();
            while (chars.MoveNext() && chars.Current != ' ')
            {
                word += chars.Current;
            }

            text += word + ' ';
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.007f,0.022f));
        }
    }

	void Update()
	{
		if(onRedraw != null)
		{
			onRedraw();
			onRedraw = null;
		}
	}

	public override void Rebuild(CanvasUpdate update)
	{
		base.Rebuild(update);

		// The overflow is applied once on the next Update rather than during the rebuild, and
		// unlike Fill it does not recurse.
		onRedraw = () => {
			if(nextBox != null)
			{
				nextBox.text = text.Substring(cachedTextGenerator.characterCountVisible);
				nextBox.SetAllDirty();
			}
		};
	}
}
