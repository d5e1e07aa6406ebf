/*
 * Drives the painting screen for one easel session at a time. BeginSession stores the easel, the
 * agent context and a completion callback in a Session, starts a painting if the easel has none,
 * and raises the frame rate to 60. The callback wrapper drops it back to 30 when the session
 * finishes. The session ends either through the close button, or through the done button, which
 * runs PaintingPlacer when a free frame exists: it hangs the painting, finalizes it with the
 * stroke record and palette, and reports where it went. openTime and the painting's timeSpent
 * together track how long has been spent painting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CanvasPainterUI : MonoBehaviour
{
  /// <summary>
  /// Holds everything a session needs to end. Both ending paths call onFinished and then set the
  /// session to null.
  /// </summary>
  private class Session
  {
    public InteractableEasel easel;
    public AgentInteractionContext agentContext;
    public Action<InteractableEasel.CompletionResult> onFinished;
  }

  [SerializeField]
  private RawImage canvas;

  public CanvasPainter painter { get; private set; }

  [SerializeField]
  private Image colorSelectionBackdrop;

  private Session session;

  [SerializeField]
  private List<Image> colors;
  private Color[] _colors;
  private Image selectedColor;

  private void Initialize()
  {
    painter = GetComponentInChildren<CanvasPainter>();

    // Snapshot of the palette colours that is passed to Painting.Finalize.
    _colors = colors.ConvertAll(x => x.color).ToArray();

    // selectedColor is set before SetSelectedColor runs, because that method first resets the
    // previous selection's scale.
    selectedColor = colors[0];
    SetSelectedColor(colors[0]);
    painter.color.Value = selectedColor.color;

    ChangeBrushSize(GetComponentInChildren<Slider>());
  }

  private void Update()
  {
  }

  private float openTime;
  private void OnDoneButtonPressed()
  {
    // Adds the time since openTime and then restarts the timer, so the same span is never counted
    // twice.
    session.easel.painting.timeSpent += Time.time - openTime;
    openTime = Time.time;
    // Placement only starts when at least one frame has no painting, which guarantees that First
    // in PaintingPlacer finds one.
    if(FindObjectsOfType<InteractablePainting>().Any(x => !x.container.hasPainting))StartCoroutine(PaintingPlacer());
  }

  private void SetVisibility(bool visible)
  {
    for(int i = 0; i < transform.childCount; ++i)
      transform.GetChild(i).gameObject.SetActive(visible);
  }

  private void PlacePainting()
  {
  }

  private IEnumerator PaintingPlacer()
  {
    yield return null;

    // Pausing stays disabled until placement has finished, at the end of this coroutine.
    ActManager.inst.pausingEnabled = false;
    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    UISystem.instance.speechManager.inWorld = true;
    painter.passparnim.SetBool("Painting", false);
    painter.StopPainting();

    SetVisibility(false);

    CameraController.main.PanTowards(session.easel.camPlacementPoint, CameraController.RotationBlendMode.BlendFromToOnly, 1f);

    var paintings = FindObjectsOfType<InteractablePainting>();
    // Picks the first empty frame that FindObjectsOfType returns.
    var snap = paintings.Where(p => !p.container.hasPainting).First();

    var painting = session.easel.TakeCurrentPainting();
    // The agent's NavMeshObstacle is switched off a frame before its NavMeshAgent is switched on,
    // so the two are never active together.
    session.agentContext.agent.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
    yield return null;
    session.agentContext.agent.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
    painting.isPortrait = MonoSingleton<OrientationTracker>.Instance.IsPortraitProper;
    snap.container.PutPainting(painting);
    snap.UpdateFrame(painting);

    var strokes = painter.TakeStrokeRecord();

    // Waits a frame before copying the canvas texture for Finalize.
    yield return null;
    var tex2D = painter.GetCanvasCopy();

    painting.Finalize(strokes, _colors, tex2D);
    FindObjectOfType<AgentSpawner>()?.OnFirstPaintingPlaced();

    // Goes through the BeginSession wrapper, which also restores the frame rate to 30.
    session.onFinished(new InteractableEasel.CompletionResult() { paintingPlacementLocation = snap });

    session = null;

    // The UI children are shown again and the panel is popped a frame after the session is
    // cleared.
    yield return null;

    SetVisibility(true);

    UISystem.instance.PopPanelState();
    Debug.Log(snap);
    ActManager.inst.pausingEnabled = true;
  }

  private void OnClearButtonPressed()
  {
    painter.Clear();

    // Awards the achievement when the time on this painting, including the current open span, is
    // at least 180 seconds. For example, 150 stored plus 40 open gives 190.
    if(session.easel.painting.timeSpent + (Time.time - openTime) >= 180)
    {
      Player.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.Clear3Min);
    }
    
    // Clearing restarts both the stored time and the open span from zero.
    session.easel.painting.timeSpent = 0;
    openTime = Time.time;
  }

  public void OnCloseButtonPressed()
  {
    Debug.LogWarning("---ONCLOSEBUTTONPRESSED START---");
    Debug.Log("Session: " + session);
    Debug.Log("Painter: " + painter);
    Debug.Log("UISystem instance: " + UISystem.instance);
    // Any exception here, including one from a null session, is logged instead of escaping, and
    // the end marker is still written.
    try
    {
      session.easel.painting.timeSpent += Time.time - openTime;
      painter.ResetCache();

      Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
      UISystem.instance.speechManager.inWorld = true;

      UISystem.instance.PopPanelState();

      painter.passparnim.SetBool("Painting", false);
      session.onFinished(new InteractableEasel.CompletionResult());
      session = null;
    }
    catch(Exception ex)
    {
      Debug.LogError("Something went wrong when closing canvas painter ui");
      Debug.LogError(ex.ToString());
    }
    Debug.LogWarning("---ONCLOSEBUTTONPRESSED END---");
  }

  private void OnClickOutsideUI()
  {
  }

  private void OnCanvasFlipButtonPressed()
  {
    painter.FlipCanvas();
    // The easel painting's orientation follows the painter, and its transform is repositioned to
    // match, the same way BeginSession does it.
    session.easel.painting.isPortrait = painter.isPortrait;
    if(session.easel.painting.isPortrait)
    {
      session.easel.painting.transform.localPosition = Vector3.zero;
      session.easel.painting.transform.localRotation = Quaternion.identity;
    }
    else
    {
      session.easel.painting.transform.localPosition = Painting.LandscapeOffset + Vector3.up*0.055f;
      session.easel.painting.transform.localRotation = Painting.LandscapeRotator;
    }
  }

  private void OnDisable()
  {
    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
  }

  public void BeginSession(AgentInteractionContext context, InteractableEasel caller, Action<InteractableEasel.CompletionResult> onFinished)
  {
    if(session != null)
    {
      // The old session is replaced without its callback ever being called.
      Debug.LogWarning("Starting new session with old one still around. Did you load a new scene while interacting?");
    }

    painter.passparnim = context.agent.GetComponentInChildren<Animator>();

    // A painting is started only when the easel has none, and the painter is handed its
    // MeshRenderer. An existing painting is taken up as it is.
    if(!caller.painting)
    {
      caller.StartNewPainting();
      painter.NewPainting(caller.painting.GetComponent<MeshRenderer>());
    }

    painter.passparnim.SetBool("Painting", true);
    painter.BeginPainting();

    UISystem.instance.speechManager.inWorld = false;
    Application.targetFrameRate = 60;
    session = new Session()
    {
      agentContext = context,
      easel = caller,
      onFinished = r=>
        {
          Application.targetFrameRate = 30;
          onFinished(r);
        }
    };

    openTime = Time.time;
    session.easel.painting.isPortrait = painter.isPortrait;
    if(session.easel.painting.isPortrait)
    {
      session.easel.painting.transform.localPosition = Vector3.zero;
      session.easel.painting.transform.localRotation = Quaternion.identity;
    }
    else
    {
      session.easel.painting.transform.localPosition = Painting.LandscapeOffset + Vector3.up*0.055f;
      session.easel.painting.transform.localRotation = Painting.LandscapeRotator;
    }
  }

  public void ChangeBrushColor(Image col)
  {
    // A colour is only picked while Fire1 is held and the agent's animator is not in its OnCanvas
    // state.
    if(!Input.GetButton("Fire1"))
      return;
    if(painter.passparnim.GetBool("OnCanvas"))
      return;
    painter.color.Value = col.color;
    SetSelectedColor(col);
    
    // DontRequireReceiver lets this run without error when no parent handles PlayCCSound.
    SendMessageUpwards("PlayCCSound", SendMessageOptions.DontRequireReceiver);
  }

  private void SetSelectedColor(Image col)
  {
    selectedColor.rectTransform.localScale = Vector3.one;
    selectedColor = col;
    colorSelectionBackdrop.rectTransform.position = col.rectTransform.position;
    selectedColor.rectTransform.localScale = Vector3.one * 1.1f;
    colorSelectionBackdrop.rectTransform.localScale = Vector3.one * 1.1f;
  }

  public void ChangeBrushSize(Slider slider)
  {
    // Maps the slider value v to size 2v + 1. For example, v = 1.5 gives 4.
    ChangeBrushSize((slider.value * 2 + 1));
  }

  public void ChangeBrushSize(float size)
  {
    // Rounds down to an odd brush size. For example, 4 becomes 2 * 2 + 1 = 5, and 3 stays 3.
    painter.brushSize.Value = 2 * (int)(size / 2) + 1;
  }

  public void AlterBrushSize(float alterBy)
  {
    var s = GetComponentInChildren<Slider>();
    // The value is clamped to the slider's own range before it is reapplied.
    s.value = Mathf.Clamp(s.value + alterBy, s.minValue, s.maxValue);
    ChangeBrushSize(s);
  }
}
