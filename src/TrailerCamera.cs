/*
 * Drives a camera rig from the keyboard. Holding left Control enables the first child camera and
 * plays its animator, and releasing it stops and rewinds to the "starter" state. Holding right
 * Control disables the SceneTransitioner singleton and lets the keypad choose a clip number from 0
 * to 9. While it is held, the movement axes slide the rig across the ground and an indicator is
 * shown. Releasing right Control re-enables the transitioner, applies the chosen clip and hides
 * the indicator.
 */
using UnityEngine;

public class TrailerCamera : MonoBehaviour
{
    Animator animator;
    public GameObject positionIndicator;
    int saveChoice = 0;

    void Start()
    {
        animator = transform.Find("Camera").gameObject.GetComponent<Animator>();
        animator.Play("starter");
        animator.SetInteger("Clip", 0);
        // The camera starts off and is only on while left Control is held.
        CoolCamDisable();
        positionIndicator.SetActive(false);


    }

    void CoolCamEnable()
    {
        gameObject.transform.GetChild(0).gameObject.GetComponent<Camera>().enabled = true;
    }

    void CoolCamDisable()
    {
        gameObject.transform.GetChild(0).gameObject.GetComponent<Camera>().enabled = false;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.LeftControl))
        {
            animator.SetBool("Playing", true);
            CoolCamEnable();
        }
        else
        {
            // Runs every frame without left Control, so the camera switches off the moment the key
            // is released.
            CoolCamDisable();
        }

        if (Input.GetKey(KeyCode.RightControl))
        {
            setClip();
            adjustPosition();
        }

        if (Input.GetKeyUp(KeyCode.LeftControl))
        {
            animator.SetBool("Playing", false);
            animator.Play("starter");
        }

        if (Input.GetKeyUp(KeyCode.RightControl))
        {
            MonoSingleton<SceneTransitioner>.Instance.enabled = true;

            
            // The chosen clip reaches the animator only on release, except keys 8 and 9, which
            // also set it immediately.
            animator.SetInteger("Clip", saveChoice);
            positionIndicator.SetActive(false);
        }
    }

    void adjustPosition()
    {
        positionIndicator.SetActive(true);
        print(Input.GetAxisRaw("Horizontal"));
     // Moves 2 units per second at full axis input; on a diagonal both axes add, about 2.83 units
     // per second.
     transform.position += new Vector3(Input.GetAxisRaw("Horizontal")*2* Time.deltaTime,0, Input.GetAxisRaw("Vertical")*2*Time.deltaTime);
    }

    void setClip()
    {
        // Disabled again on every frame that right Control is held, and re-enabled on its release.
        MonoSingleton<SceneTransitioner>.Instance.enabled = false;
        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            saveChoice = 0;
        }
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            saveChoice = 1;
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            saveChoice = 2;
        }
        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            saveChoice = 3;
        }
        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            saveChoice = 4;
        }
        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            saveChoice = 5;
        }
        if (Input.GetKeyDown(KeyCode.Keypad6))
        {
            saveChoice = 6;
        }
        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            saveChoice = 7;
        }
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            // Unlike keys 0 to 7, clips 8 and 9 are applied to the animator at once as well as
            // saved.
            animator.SetInteger("Clip", 8);
            saveChoice = 8;
        }
        if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            animator.SetInteger("Clip", 9);
            saveChoice = 9;
        }
    }

}
