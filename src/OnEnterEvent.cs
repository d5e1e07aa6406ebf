/*
 * Each frame, when the Submit button goes down, sends the configured message name up through the
 * parent objects.
 */
using UnityEngine;

public class OnEnterEvent : MonoBehaviour 
{
    public string SendMessegeUpwards = "OnEvent";
    
	void Start () 
    {
	}
	
	void Update () 
    {
        if (Input.GetButtonDown("Submit"))
        {
            SendMessageUpwards(SendMessegeUpwards);
        }
	}
}
