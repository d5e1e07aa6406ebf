/*
 * Quits the application when OnExitButtonPressed is invoked; Start and Update do nothing.
 */
using UnityEngine;

public class LoseUI : MonoBehaviour
{

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
	

    void OnExitButtonPressed()
    {
        Application.Quit();
    }
}
