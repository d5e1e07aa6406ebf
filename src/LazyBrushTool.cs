/*
 * Brush whose drawing point trails the pointer. Each frame the point eases toward the pointer and
 * the base brush paints there, while a child image marks the trailing point during a press and
 * follows the pointer otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class LazyBrushTool: BasicBrushTool
{
    public override void Construct()
    {
        base.Construct();

        GameObject lagObject = new GameObject(
            GetType().Name + "_DrawImage",
            typeof(RectTransform),
            typeof(RawImage)
        );
        lagObject.transform.SetParent(transform);
        lagObject.GetComponent<RawImage>().texture = lagCursor;
        // Not a raycast target, so the image never blocks clicks meant for what lies under it.
        lagObject.GetComponent<RawImage>().raycastTarget = false;

        RectTransform rectTransform = lagObject.GetComponent<RectTransform>();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        rectTransform.anchoredPosition = Vector2.zero;
        
        lagImageTransform = rectTransform;
        // Hidden until the tool is activated.
        lagImageTransform.gameObject.SetActive(false);
    }

    protected override void OnActivate(Animator passparnim)
    {
        base.OnActivate(passparnim);
        lagImageTransform.gameObject.SetActive(true);
        MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.SteadyPenUsed);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        lagImageTransform.gameObject.SetActive(false);
    }

    protected override void OnDrawUpdate(Vector2 canvasMousePos, Vector2 rectSize, StrokeRecorder strokeRecorder)
    {
        // The step is the remaining gap times deltaTime times brushSpeed, so the point closes a
        // fixed fraction of the gap: a 100 px gap with deltaTime 0.016 and speed 1 moves 1.6 px.
        // Once deltaTime times speed reaches 1, it lands on the pointer.
        brushPosition = Vector2.MoveTowards(
            brushPosition,
            canvasMousePos,
            Vector2.Distance(brushPosition, canvasMousePos) * Time.deltaTime * brushSpeed
        );
        if (Input.GetButtonDown("Fire1"))
        {
            // On the press frame the point jumps to the pointer, so a new stroke does not start
            // where the last one ended.
            brushPosition = canvasMousePos;
        }
        if (Input.GetButton("Fire1"))
        {
            lagImageTransform.anchoredPosition = brushPosition;
        }
        else
        {
            lagImageTransform.anchoredPosition = canvasMousePos;
        }
        // The base brush receives the trailing position, not the pointer.
        base.OnDrawUpdate(brushPosition, rectSize, strokeRecorder);
    }

    protected override void OnBrushSizeChange(float newSize)
    {
        base.OnBrushSizeChange(newSize);
        // Keeps the trailing image the same size as the brush.
        lagImageTransform.sizeDelta = Vector2.one * newSize;
    }

    Vector2 brushPosition;
    [SerializeField]
    private float brushSpeed = 1f;
    [SerializeField]
    private Texture2D lagCursor;
    private RectTransform lagImageTransform;
}
