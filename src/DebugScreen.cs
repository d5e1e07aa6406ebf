/*
 * Debug panel that starts hidden, lets a tester step through a serialized list of scene names and
 * load the chosen one, and step through factions to add fame to the player. Each cycling method
 * writes the new choice onto the matching button's label.
 */
using static AICustomerPersona;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugScreen : MonoBehaviour
{
	[SerializeField]
	private Button sceneChangeButton;

	[SerializeField]
	private Button sceneChangeButtonToggler;

	[SerializeField]
	private Button fameUpButton;

	[SerializeField]
	private Button changeFameTargetButton;

	private IEnumerator<string> currentSceneTarget;

	[SerializeField]
	private List<string> sceneTargets;

	private Faction fameTarget;

	private void Awake()
	{
		// Deactivates the panel on wake.
		gameObject.SetActive(false);
	}

	private void ChangeScene()
	{
		SceneTransitioner.LoadScene(currentSceneTarget.Current, 0.35f);
	}

	private void ChangeSceneTarget()
	{
		// Past the last entry, Reset then MoveNext wraps to the first name.
		if (!currentSceneTarget.MoveNext())
		{
			currentSceneTarget.Reset();
			currentSceneTarget.MoveNext();
		}
		sceneChangeButton.GetComponentInChildren<Text>().text = currentSceneTarget.Current;
	}

	private void ChangeFameTarget()
	{
		fameTarget++;
		// End and later values are skipped; this relies on the Faction declaration order.
		if (fameTarget >= Faction.End)
		{
			fameTarget = Faction.Hipster;
		}
		fameUpButton.GetComponentInChildren<Text>().text = fameTarget.ToString();
	}

	private void UpFame()
	{
		// Each press adds 0.05 fame to the selected faction.
		MonoSingleton<Player>.Instance.AddFame(fameTarget, 0.05f);
	}
}
