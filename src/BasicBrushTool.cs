/*
 * Paints onto the canvas render texture while the primary button is held, and builds the brush
 * cursor image. Each frame OnDrawUpdate first decides whether a stroke may start, using a UI
 * raycast. It then tracks the last point in previous, draws a dot for the first point and shader
 * lines between later points, and records each point in the StrokeRecorder. The same method drives
 * a speed-based painting sound and the animator's OnCanvas and axis parameters. DrawLine and
 * DrawDot render by blitting canvasTexture through painterShader into a temporary texture and
 * copying it back. Cursor textures are sized in OnBrushSizeChange, so cursor rendering needs
 * Construct and a brush size change to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BasicBrushTool : BrushTool
{
    /// <summary>
    /// Brush radius in canvas units; it pads the hit rectangles on each side and is sent to the
    /// shader with 0.5 added.
    /// </summary>
    [ShowInInspector] private float currentBrushSize;
    private Color currentColor;

    private Material painterShader;
    /// <summary>
    /// Last point of the stroke; Vector2.zero means no point yet, so a real point at the origin is
    /// handled as a stroke start.
    /// </summary>
    private Vector2 previous;

    /// <summary>
    /// Becomes true once a held press reaches the canvas rect and stays true until the button is
    /// released, so a press that starts outside the canvas paints nothing until it enters it.
    /// </summary>
    bool wasInsideCanvas;
    
    private Material cursorShader;

    private RawImage drawImage;
    private RectTransform drawImageTransform;
    private Texture2D cursorTexture;
    /// <summary>
    /// Render target for the cursor shader, square, with a side of twice the brush size times the
    /// canvas scale factor.
    /// </summary>
    private RenderTexture cursorBlitTexture;

    private Animator passparnim;

    public AudioSource paintingSound;
    /// <summary>
    /// Target volume that paintingSound.volume eases towards each frame.
    /// </summary>
    private float currentPaintVolume;
    public float paintFadeTime;

    /// <summary>
    /// Smoothed 0..1 value of pointer speed, used to scale the painting volume.
    /// </summary>
    private float audioMouseSpeedVolume;
    public float paintVolume = 1f;
    
    void Awake()
    {
        // Starts as 1x1; OnBrushSizeChange resizes it to match cursorBlitTexture before any
        // ReadPixels into it.
        cursorTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
    }

    protected override void Start()
    {
        this.painterShader = new Material(Shader.Find("Hidden/PaintShader"));
    }
    
    public override void Construct()
    {
        base.Construct();
        cursorShader = new Material(Shader.Find("Hidden/CursorShader"));
    }

    public override void OnCanvasFlipChange(bool isPortrait)
    {
        // Portrait sends 0 and landscape sends 1 to the cursor shader.
        this.cursorShader.SetInt("_Flip", isPortrait ? 0 : 1);
        Debug.Log("FLIP!");
    }

    protected override void OnRenderTextureUpdate(RenderTexture tex)
    {
        base.OnRenderTextureUpdate(tex);
    }
    
    protected override void OnActivate(Animator passparnim)
    {
        this.passparnim = passparnim;
    }
    
    protected override void OnBrushSizeChange(float newSize)
    {
        currentBrushSize = newSize;
        
        // Upate the cursor texture
        float canvasScaleFactor = GetComponentInParent<Canvas>().scaleFactor;
        // Side in pixels, truncated and at least 1: size 10 at scale 1.5 gives 30, and size 0
        // gives 1.
        int bufferWidth = (int) Mathf.Max((newSize * 2.0f * canvasScaleFactor), 1f);
        
        if (cursorBlitTexture != null)
        {
            // The old target is destroyed before it is replaced, so each size change leaves one
            // cursor render texture alive.
            Destroy(cursorBlitTexture);
        }
        cursorBlitTexture = new RenderTexture(bufferWidth, bufferWidth, 24);
        cursorTexture.Resize(bufferWidth, bufferWidth);
    }

    protected override void OnColorChange(Color newColor)
    {
        currentColor = newColor;
    }
    
    protected override void OnDeactivate()
    {
    }
    
    protected override void OnDrawUpdate(Vector2 canvasMousePos, Vector2 rectSize, StrokeRecorder strokeRecorder)
    {
        if(Input.GetButtonUp("Fire1"))
        {
            // Releasing the button ends the recorded stroke and sets the sound to fade out;
            // clearing wasInsideCanvas makes the next press redo the raycast check.
            strokeRecorder.DumpStroke();
            if(paintingSound != null && paintingSound.isPlaying)
            {
                currentPaintVolume = 0f;
            }
            wasInsideCanvas = false;
        }

        const int canvasUILayer = 15;
        if(Input.GetButton("Fire1") && !wasInsideCanvas ) { // Not started painting yet, figure out if we should actually start painting
            List<RaycastResult> hits = new List<RaycastResult>();
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = Input.touches[0].position; // Is "GetButton" (not GetButTonDown) so should only be 1 touch
            EventSystem.current.RaycastAll(eventData, hits);
            Debug.Log("Hit count: " + hits.Count);
            // Don't draw anything if we hit anything other than the CanvasUIPainter note module (that's how we can draw on the module)
            // (Don't draw on thin air)
            foreach (var hit in hits)
            {
                // A hit inside a NotificationInstance, other than its root object, leaves this
                // frame without updating volume or previous; the check repeats next frame while
                // the button is held.
                if (hit.gameObject.GetComponentInParent<NotificationInstance>() && !hit.gameObject.GetComponent<NotificationInstance>())
                {
                    return;
                }

                // Reaching the painter itself stops the search, so hits listed after it are
                // ignored.
                if (hit.gameObject.GetComponent<CanvasPainter>())
                {
                    break;
                }
            }
        }

        // Fades at 0.8 per second, so a sound at volume 1 takes about 1.25 seconds to fall to
        // silence.
        paintingSound.volume = Mathf.MoveTowards(paintingSound.volume, currentPaintVolume, 0.8f * Time.deltaTime);

        Vector2 current = canvasMousePos;
        var rt = GetComponent<RectTransform>();
        var rect = rt.rect;
        
        if(!Input.GetButton("Fire1"))
        {
            // Clearing previous marks the next press as a new stroke.
            previous = Vector2.zero;
            passparnim.SetBool("OnCanvas", false);
            return;
        } 
                
        Rect bigRect = new Rect(rect);
        // bigRect is the canvas rect grown by the brush size on every side, so a brush centred
        // just past the edge still counts.
        bigRect.max += Vector2.one * currentBrushSize;
        bigRect.min -= Vector2.one * currentBrushSize;

        if(rect.Contains(current))
        {
            wasInsideCanvas = true;
        }

        // && binds before ||, so drawing is skipped when both the pointer and the last point lie
        // beyond bigRect (or there is no last point), or when the press has not yet entered the
        // canvas; previous is still updated so the next segment starts here.
        if(!bigRect.Contains(current) && (!bigRect.Contains(previous) || previous == Vector2.zero) || !wasInsideCanvas)
        {
            previous = current;
            return;
        }
        passparnim.SetBool("OnCanvas", true);

        Vector2 topMax;
        Vector2 botMax;
        Vector2 dir = Vector2.zero;
        Vector2 topPrev = current;
        Vector2 botPrev = previous;

        if (!rect.Contains(topPrev))
        {
            dir = new Vector2(rect.width, rect.height) - previous;
            topMax = Vector3.Project(dir, current - previous);
            topPrev = previous + topMax;
        }

        if (!rect.Contains(botPrev))
        {
            dir = new Vector2(rect.width, rect.height) - current;
            botMax = Vector3.Project(dir, previous - current);
            botPrev = current + botMax;
        }

        //actual distance * time = scale of that forward direction
        var mouseVel = (current - previous);
        // Pixels per second are scaled so that 400 maps to full volume: 8 px in a 0.02 s frame is
        // 400 px/s and gives 1, while 4 px gives 0.5.
        float totalMovement = mouseVel.magnitude;
        totalMovement /= Time.deltaTime;
        totalMovement = Mathf.Clamp(totalMovement / 400f, 0f, 1f);
        // The step per frame grows with the gap, so large speed changes settle faster than small
        // ones.
        audioMouseSpeedVolume = Mathf.MoveTowards(audioMouseSpeedVolume, totalMovement, (Mathf.Abs((audioMouseSpeedVolume - totalMovement)) + 1f) * Time.deltaTime);

        // Sound is kept only while the pointer is within the canvas size grown by the brush size;
        // the rectangle starts at minus the brush size.
        if(new Rect(-currentBrushSize, -currentBrushSize, rectSize.x + (currentBrushSize*2f), rectSize.y + (currentBrushSize*2f)).Contains(canvasMousePos))
        {
            if(paintingSound != null)
            {
                currentPaintVolume = (audioMouseSpeedVolume * paintVolume);
            }
        } else {
            currentPaintVolume = 0f;
        }
          
        if (!(previous == current))
        {
            if (previous != Vector2.zero)
            {
                // Segments longer than 16 units use multiplier 1 and shorter ones 16; see DrawLine
                // for how this scales the shader coordinates.
                if((current-previous).magnitude > 16f)
                {
                    DrawLine(current, 1f);
                } else {
                    DrawLine(current, 16f);
                }
                RectTransform canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                // Converts texture pixel coordinates to canvas rect units: with a canvas 800 wide
                // and a texture 1600 wide, x 400 is recorded as 200.
                strokeRecorder.UpdateStroke(new Vector2(current.x * canvasRect.sizeDelta.x / canvasTexture.width, current.y * canvasRect.sizeDelta.y / canvasTexture.height));
            }
            else
            {
                // First point of a stroke: a single dot, drawn only when it lies inside the canvas
                // rect.
                if(rect.Contains(current))
                {
                    DrawDot(current);
                }
            }
        }
        // Stored even when unchanged, so the next frame's segment starts from here.
        previous = current;
    }

    void LateUpdate()
    {
        // Cuts the sound straight to silence on release instead of fading it, and clears the speed
        // average so the next stroke starts quiet.
        if(Input.GetButtonUp("Fire1"))
        {
            if (paintingSound != null && paintingSound.isPlaying)
            {
                paintingSound.volume = 0f;
                currentPaintVolume = 0f;
                audioMouseSpeedVolume = 0f;
            }
        }
    }

    private void DrawLine(Vector2 current, float uvMultiplier = 1f)
    {
        // Only the end point is rounded to whole pixels; previous stays as given.
        current.x = Mathf.Round(current.x);
        current.y = Mathf.Round(current.y);
        Rect rect = GetComponent<RectTransform>().rect;


        Vector2 forward = current - previous;
        // forward rotated by minus 90 degrees, then normalised for the shader.
        Vector2 perp = new Vector2(forward.y, -forward.x);
        perp.Normalize();

        painterShader.SetColor("_BrushColor", currentColor);
        painterShader.SetFloat("_BrushSize", currentBrushSize + 0.5f);
        // Points are divided by rect.height / uvMultiplier: with height 512 and multiplier 16 the
        // divisor is 32, so (64, 128) becomes (2, 4), while multiplier 1 gives (0.125, 0.25).
        painterShader.SetFloat("_PixelSize", 1f/(rect.height / uvMultiplier));
        painterShader.SetFloat("_Scale", 1f);
        painterShader.SetVector("_PointA", new Vector2(previous.x/(rect.height / uvMultiplier), previous.y/(rect.height / uvMultiplier)));
        painterShader.SetVector("_PointB", new Vector2(current.x/(rect.height / uvMultiplier), current.y/(rect.height / uvMultiplier)));
        painterShader.SetVector("_LineNorm", forward.normalized);
        painterShader.SetVector("_LinePerpNorm", perp);
        painterShader.SetFloat("_LineLen", forward.magnitude/(rect.height / uvMultiplier));
        painterShader.SetFloat("_ScaleRatio", rect.width/rect.height);
        painterShader.SetFloat("_UVMultiplier", uvMultiplier);


        // Axes run from -1 at one edge to 1 at the other, with 0 at the centre; in landscape they
        // swap and the y-based one is negated.
        if(passparnim.GetBool("Portrait"))
        {
            passparnim.SetFloat("Horizontal", (((current.x) / rect.width) - 0.5f)*2f);
            passparnim.SetFloat("Vertical", (((current.y) / rect.height) - 0.5f)*2f);
        }
        else
        {
            passparnim.SetFloat("Horizontal", (((current.y) / rect.height) - 0.5f)*-2f );
            passparnim.SetFloat("Vertical", (((current.x) / rect.width) - 0.5f)*2f);
        }

        RenderTexture copy = GetTemporary();
        // The shader reads the untouched canvas and writes the temporary target; the second blit
        // copies the result back, and the temporary is then released.
        Graphics.Blit(canvasTexture, copy, painterShader, 0);
        Graphics.Blit(copy, canvasTexture);
        RenderTexture.ReleaseTemporary(copy);
    }

    private void DrawDot(Vector2 current)
    {
        Rect rect = GetComponent<RectTransform>().rect;

        painterShader.SetColor("_BrushColor", currentColor);
        painterShader.SetFloat("_BrushSize", currentBrushSize + 0.5f);
        painterShader.SetFloat("_PixelSize", 1f/(rect.height));
        painterShader.SetFloat("_Scale", 1f);
        painterShader.SetFloat("_ScaleRatio", rect.width/rect.height);
        painterShader.SetVector("_PointA",  new Vector2(current.x/(rect.height), current.y/(rect.height)));

        RenderTexture copy = GetTemporary();
        // Pass 3 draws a single dot at _PointA, using the same read and copy-back pattern as
        // DrawLine.
        Graphics.Blit(canvasTexture, copy, painterShader, 3);
        Graphics.Blit(copy, canvasTexture);


        // The animator axes follow the canvas orientation, as in DrawLine.
        bool portrait = passparnim.GetBool("Portrait");
        passparnim.SetFloat("Horizontal", portrait ? (((current.x) / rect.width) - 0.5f)*2f : (((current.y) / rect.height) - 0.5f)*-2f);
        passparnim.SetFloat("Vertical", portrait ? (((current.y) / rect.height) - 0.5f)*2f : (((current.x) / rect.width) - 0.5f)*2f);

        RenderTexture.ReleaseTemporary(copy);
    }

    public override void RenderCursor(RenderTexture target, float cursorSize)
    {
        if (cursorShader && cursorBlitTexture)
        {
            // Pass 1 is used for buffers up to 30 pixels wide, otherwise pass 0; nothing is drawn
            // until both the shader and the buffer exist.
            Graphics.Blit(Texture2D.whiteTexture, target, cursorShader, cursorBlitTexture.width <= 30 ? 1 : 0);
        }
    }

    protected override Texture2D GetCursorImage(Vector2 size, Texture2D cursorSample)
    {
        // Here the small-buffer pass switches at 20 pixels wide.
        Graphics.Blit(cursorSample, cursorBlitTexture, cursorShader, cursorBlitTexture.width <= 20 ? 1 : 0);

        // ReadPixels reads from the active render texture, so the cursor buffer is made active and
        // the previous target is restored afterwards.
        var oldRt = RenderTexture.active;
        RenderTexture.active = cursorBlitTexture;

        // Reads a block of the given size from the origin into cursorTexture, so size must fit
        // within the buffer side set in OnBrushSizeChange.
        cursorTexture.ReadPixels(new Rect(Vector2.zero, size), 0, 0);
        // Uploads the pixels without regenerating mipmaps.
        cursorTexture.Apply(false);

        RenderTexture.active = oldRt;

        return cursorTexture;
    }
}
