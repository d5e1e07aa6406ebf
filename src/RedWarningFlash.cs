/*
 * Colours this object's UI Image along a gradient over the lifetime of the parent BidInstance,
 * reaching the gradient's end once duration seconds have passed.
 */
using UnityEngine;

public class RedWarningFlash : MonoBehaviour
{
    public Gradient colors;
    public GameObject bidBubble;


    Color selfIMGColor;

    private float startTime;
    private float timeScale;

    void Start()
    {
        startTime = Time.time;
        timeScale = GetComponentInParent<BidInstance>().duration;
    }

    void Update()
    {
        gameObject.GetComponent<UnityEngine.UI.Image>().color = colors.Evaluate((Time.time - startTime) / timeScale);
    }
}
