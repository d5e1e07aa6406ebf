/*
 * Lets the user paint on a UI RawImage backed by a render texture, and mirrors that paint onto the
 * main texture of a MeshRenderer in the world. NewPainting creates the paint texture. It also
 * creates a second render texture that takes the mesh's place, and LateUpdate refills it each
 * frame with the mesh's original texture and the paint composited over it through pass 1 of the
 * clear material. Input reaches the current BrushTool from the first touch in LateUpdate. A
 * CPU-side Texture2D copy of the paint is refreshed on Fire1 release and on Clear, and is blitted
 * back if the GPU texture stops being created. Tool changes from toggles and hotkeys go through
 * SetTool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RawImage))]
public class CanvasPainter : MonoBehaviour
{
    public ObservableValue<Color> color { get; private set; } = new ObservableValue<Color>();
    /// <summary>
    /// Initialize adds a listener, so every change of this value picks a new cursor buffer and
    /// redraws the cursor preview.
    /// </summary>
    public ObservableValue<float> brushSize { get; private set; } = new ObservableValue<float>();
    /// <summary>
    /// Each NewPainting destroys and replaces this texture. LateUpdate dereferences it
    /// unconditionally, so a NewPainting overload must run before the first LateUpdate.
    /// </summary>
    public ObservableValue<RenderTexture> renderTex { get; private set; } = new ObservableValue<RenderTexture>(); // the current canvas
    public Animator passparnim;
    /// <summary>
    /// Starts in portrait and is flipped only by FlipCanvas; the current tool and the animator are
    /// told the new value.
    /// </summary>
    public bool isPortrait { get; private set; } = true;


    /// <summary>
    /// Replaces the world mesh's main texture. It is null until NewPainting and is redrawn from
    /// targetCanvas plus the paint each LateUpdate.
    /// </summary>
    private RenderTexture canvasRenderTex;
    /// <summary>
    /// Sized once from the rect in Initialize. LateUpdate blits it back into renderTex when that
    /// texture is no longer created.
    /// </summary>
    private Texture2D canvasCache;
    /// <summary>
    /// Set by the PointerEnter trigger and cleared in LateUpdate on Fire1 release, or on any frame
    /// after a PointerExit.
    /// </summary>
    public bool pointerEntered { get; private set; }
    private Texture targetCanvas;  // image of the the canvas, on the wall
    /// <summary>
    /// The interactable state of the spray and lazy toggles is the only record of whether those
    /// tools are unlocked.
    /// </summary>
    [SerializeField] private Toggle paintBrushToggle, sprayBrushToggle, lazyBrushToggle;
    [SerializeField] private BrushTool paintBrushTool, sprayBrushTool, lazyBrushTool;
    [SerializeField] private RectTransform portraitAnchor, landscapeAnchor;
    [SerializeField] private Button portraitCloseButton, landscapeCloseButton;

    /// <summary>
    /// Pass 0 clears the paint texture in Clear. Pass 1 composites the texture bound to _PaintTex
    /// over the wall image.
    /// </summary>
    private Material clearShader;
    private RectTransform rectTransform;
    private BrushTool currentTool;
    private RawImage rawImage;
    [SerializeField] private RawImage cursorPreview;
    /// <summary>
    /// Holds one square render texture per brush size step. ResizePreview picks the entry for the
    /// current size.
    /// </summary>
    private RenderTexture[] cursorBuffer;

    public const int MinBrushSize = 1;
    /// <summary>
    /// Also the length of cursorBuffer, so buffer indices run from 0 to 80.
    /// </summary>
    public const int MaxBrushSize = 81;

    public bool IsLazyBrushEnabled => lazyBrushToggle.interactable;
    public bool IsSprayBrushEnabled => sprayBrushToggle.interactable;

    /// <summary>
    /// Builds the cursor buffers, the clear material, the CPU cache and the tool listeners. It also
    /// registers pointer enter and exit handlers and leaves only the paint brush usable.
    /// </summary>
    private void Initialize()
    {
        cursorBuffer = new RenderTexture[MaxBrushSize];
        for (int i = 0; i < MaxBrushSize; i++)
        {
            // The sizes run 2, 4, 6 and so on: i = 0 gives 2x2, and i = 80 gives 162x162.
            int size = 2 + i * 2;
            cursorBuffer[i] = new RenderTexture(size, size, 24);
            cursorBuffer[i].Create();
        }

        clearShader = new Material(Shader.Find("Hidden/ClearShader"));

        // get components
        rectTransform = GetComponent<RectTransform>();
        currentTool = paintBrushTool;
        rawImage = GetComponent<RawImage>();

        // renderTex is later sized from the same rect, and the ReadPixels calls copy
        // canvasCache.width by canvasCache.height from it, so the two must match.
        canvasCache = new Texture2D((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height);

        // slider events
        brushSize.AddListener((float f) => { ResizePreview(); }); // automatically update the cursor preview as the user changes brush size

        // tool selction evetns
        paintBrushToggle.onValueChanged.AddListener((bool b) => { if (b) SetTool(paintBrushTool); });
        sprayBrushToggle.onValueChanged.AddListener((bool b) => { if (b) SetTool(sprayBrushTool); });
        lazyBrushToggle.onValueChanged.AddListener((bool b) => { if (b) SetTool(lazyBrushTool); });

        // realize the preview render texture as an actual thing
        int previewSize = 163;
        cursorPreview.texture = new RenderTexture(previewSize, previewSize, 0);
        // Called once so the cursor preview shows the buffer of the current size before the first
        // size change.
        ResizePreview();

        // Unity sends this message to every component on this object and its children. It runs
        // here so those components find the tools, toggles and preview already set up.
        BroadcastMessage("Construct");

        // The extra tools start locked until EnableLazyBrushTool or EnableSprayTool is called.
        lazyBrushToggle.interactable = false;
        sprayBrushToggle.interactable = false;
        // The EventTrigger is added at runtime. Enter marks the pointer as inside and clears the
        // leave flag. Exit only sets the leave flag, and LateUpdate acts on it.
        EventTrigger.TriggerEvent pointerEnter = new EventTrigger.TriggerEvent();
        pointerEnter.AddListener((BaseEventData d) => { Debug.Log("Pointer enter"); pointerEntered = true;  pointerLeftCanvas = false; });
        EventTrigger.TriggerEvent pointerLeave = new EventTrigger.TriggerEvent();
        pointerLeave.AddListener((BaseEventData d) => { pointerLeftCanvas = true; });

        gameObject.AddComponent<EventTrigger>().triggers.AddRange(new EventTrigger.Entry[]
        {
            new EventTrigger.Entry() { eventID = EventTriggerType.PointerEnter, callback = pointerEnter }, 
            new EventTrigger.Entry() { eventID = EventTriggerType.PointerExit,  callback = pointerLeave }, 
        });
    }

    /// <summary>
    /// If Fire1 is held on enable, LateUpdate skips painting until it is released. The method also
    /// moves off a tool that has since been locked.
    /// </summary>
    private void OnEnable()
    {
        // input checking
        isWaitingForProperClick = Input.GetButton("Fire1"); // fire1 is likely left ctrl. prevents painting when entering landscape mode with keyboard hot key.
        Debug.Log(isWaitingForProperClick);

        // currentTool is null until Initialize has run, and the tool checks below need it.
        if (currentTool == null)
            return;

        // automatically switch to paint if the currently selected tool has become unavailable
        if (currentTool == sprayBrushTool && !IsSprayBrushEnabled)
        {
            // Turning the spray toggle off first makes its listener ignore the change. Turning
            // paint on then makes the paint toggle's listener call SetTool(paintBrushTool).
            sprayBrushToggle.isOn = false;
            paintBrushToggle.isOn = true;
        }
        else if (currentTool == lazyBrushTool && !IsLazyBrushEnabled)
        {
            lazyBrushToggle.isOn = false;
            paintBrushToggle.isOn = true;
        }
        else
        {
            // don't change the tool
        }

        // Called on every enable so the tool matches the orientation even if no flip happened
        // while disabled.
        currentTool.OnCanvasFlipChange(isPortrait);
    }

    /// <summary>
    /// Hotkeys for locked tools are ignored, as are hotkeys for the tool already in use. Only the
    /// first matching hotkey in a frame is handled.
    /// </summary>
    private void Update()
    {
        // tool keyboard hotkeys
        if (Input.GetButtonDown("Tool1") && currentTool != paintBrushTool)
        {
            // SetTool runs first so currentTool is already the new tool when the toggle's listener
            // fires.
            SetTool(paintBrushTool);
            paintBrushToggle.isOn = true;
        }
        else if (Input.GetButtonDown("Tool2") && IsSprayBrushEnabled && currentTool != sprayBrushTool)
        {
            SetTool(sprayBrushTool);
            sprayBrushToggle.isOn = true;
        }
        else if (Input.GetButtonDown("Tool3") && IsLazyBrushEnabled && currentTool != lazyBrushTool)
        {
            SetTool(lazyBrushTool);
            lazyBrushToggle.isOn = true;
        }

        if (cursorPreview.texture && !((RenderTexture)cursorPreview.texture).IsCreated())
            // cursor preview needs to be manually created before it can be rendered to by the tool
            ((RenderTexture)cursorPreview.texture).Create();
    }

    /// <summary>
    /// The order matters: restore lost paint, cache on release, wait for a clean click, draw, then
    /// composite onto the wall.
    /// </summary>
    private void LateUpdate()
    {
        if (Input.mouseScrollDelta.y != 0f)
            transform.parent.parent.GetComponentInChildren<Slider>().value += Input.mouseScrollDelta.y; // mouse scroll changes brush size


        // A render texture can stop being created, for example after Create has not yet been
        // called on a new one. Copying canvasCache back keeps the last cached strokes.
        if (!renderTex.Value.IsCreated())
        {
            Debug.Log("CREATING");
            renderTex.Value.Create();
            Graphics.Blit(canvasCache, renderTex.Value);
        }

        // Runs before the click-wait check, so a release also updates the cache while input is
        // being ignored.
        if (Input.GetButtonUp("Fire1"))
        {
            var tmp = RenderTexture.active;
            RenderTexture.active = renderTex.Value;
            canvasCache.ReadPixels(new Rect(0, 0, canvasCache.width, canvasCache.height), 0, 0);
            canvasCache.Apply();
            RenderTexture.active = tmp;
        }

        // Until the Fire1 release that ends the wait, the early return skips drawing, the wall
        // composite and the pointer-state update.
        if (isWaitingForProperClick)
        {
            if (Input.GetButtonUp("Fire1"))
                isWaitingForProperClick = false;
            else
                return;
        }

        Rect rect = rectTransform.rect;
        Vector2 localPos;

        // Only the first touch is used. localPos is in the rect's local space, and the tool
        // receives the rect size to map it onto the texture.
        if (Input.touches.Length > 0 && RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.touches[0].position, null, out localPos))
        {
            // strokeRecorder is null after TakeStrokeRecord until the next Clear or NewPainting,
            // and it is passed as is.
            currentTool.DrawUpdate(localPos, new Vector2(rect.width, rect.height), strokeRecorder);
        }


        if (canvasRenderTex != null)
        {
            // Bound every frame because NewPainting replaces renderTex.
            clearShader.SetTexture("_PaintTex", renderTex.Value);

            Graphics.Blit(targetCanvas, canvasRenderTex, clearShader, 1); // apply the paint overlay to the physical, in-world canvas
        }

        // pointerLeftCanvas stays true until the next PointerEnter, so pointerEntered is cleared
        // on every frame in between.
        if (Input.GetButtonUp("Fire1") || pointerLeftCanvas)
            pointerEntered = false;
    }

    public void FlipCanvas()
    {
        // The assignment flips isPortrait and then tests the new value, so a call from portrait
        // lands in the else branch.
        if (isPortrait = !isPortrait)
        {
            // set to portrait
            transform.SetParent(portraitAnchor); 
            // Resetting the local pose snaps the canvas onto the new anchor after SetParent.
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            portraitCloseButton.gameObject.SetActive(true);
            landscapeCloseButton.gameObject.SetActive(false);
        }
        else
        {
            // set to landscape
            transform.SetParent(landscapeAnchor); 
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            portraitCloseButton.gameObject.SetActive(false);
            landscapeCloseButton.gameObject.SetActive(true);
        }

        currentTool.OnCanvasFlipChange(isPortrait);
        passparnim.SetBool("Portrait", isPortrait);
    }

    /// <summary>
    /// Unlocks the tool through the toggle's interactable flag. The highlight needs a Highlighted
    /// component on the toggle.
    /// </summary>
    public void EnableLazyBrushTool(bool highlight = true)
    {
        lazyBrushToggle.interactable = true;
        if (highlight) lazyBrushToggle.GetComponent<Highlighted>().Highlight();
    }
    public void EnableSprayTool(bool highlight = true)
    {
        sprayBrushToggle.interactable = true;
        if (highlight) sprayBrushToggle.GetComponent<Highlighted>().Highlight();
    }
    /// <summary>
    /// Leaves the current tool selected. If it is now locked, OnEnable switches back to the paint
    /// brush the next time this component is enabled.
    /// </summary>
    public void DisableExtraBrushes()
    {
        sprayBrushToggle.interactable = false;
        sprayBrushToggle.GetComponent<Highlighted>().UnHighlight();
        lazyBrushToggle.interactable = false;
        lazyBrushToggle.GetComponent<Highlighted>().UnHighlight();
    }

    /// <summary>
    /// The old tool is deactivated before the new one is activated, so the animator is handed over
    /// in that order. The cursor preview is then redrawn by the new tool.
    /// </summary>
    private void SetTool(BrushTool tool)
    {
        currentTool.Deactivate();
        currentTool = tool;
        currentTool.Activate(passparnim);
        UpdateCursorPreview();
    }

    private void ResizePreview()
    {
        // Maps brush size to the buffer index: size 10 gives index 4, a 10x10 texture shown at
        // 20x20 units. A size below 2 uses the smallest texture, and a size of 164 or more runs
        // past the end, so the slider must stay in range.
        cursorPreview.texture = cursorBuffer[Mathf.Max((int)brushSize.Value / 2 - 1, 0)];
        cursorPreview.rectTransform.sizeDelta = Vector2.one * brushSize.Value * 2;
        UpdateCursorPreview();
    }

    /// <summary>
    /// The tool draws its cursor into the buffer texture that ResizePreview picked for the current
    /// size.
    /// </summary>
    private void UpdateCursorPreview()
    {
        if (cursorPreview.texture)
        {
            Debug.Log(cursorPreview.texture == null);
            currentTool.RenderCursor((RenderTexture)cursorPreview.texture, brushSize.Value);
        }
    }

    
    /// <summary>
    /// Created fresh by Clear or supplied by the three-argument NewPainting. Every DrawUpdate
    /// receives it.
    /// </summary>
    private StrokeRecorder strokeRecorder;
    /// <summary>
    /// Hands the record to the caller and drops this reference, so later strokes are not added to
    /// it.
    /// </summary>
    public StrokeRecorder TakeStrokeRecord()
    {
        var ret = strokeRecorder;
        strokeRecorder = null;
        return ret;
    }
    /// <summary>
    /// Returns the record without giving it up; drawing keeps adding to the same object.
    /// </summary>
    public StrokeRecorder ReadStrokeRecord()
    {
        return strokeRecorder;
    }
    /// <summary>
    /// Allocates a new Texture2D each call, and the caller owns it. The previously active render
    /// texture is restored afterwards.
    /// </summary>
    public Texture2D GetCanvasCopy()
    {
        Texture2D texture = new Texture2D(renderTex.Value.width, renderTex.Value.height);
        var tmp = RenderTexture.active;
        RenderTexture.active = renderTex.Value;
        texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        texture.Apply();
        RenderTexture.active = tmp;
        return texture;
    }
    public void ResetCache()
    {
    }
    /// <summary>
    /// Clears the paint with pass 0, recomposites the wall, starts an empty stroke record and
    /// refreshes canvasCache from the cleared paint.
    /// </summary>
    public void Clear()
    {
        ResetCache();
        Graphics.Blit(Texture2D.whiteTexture, renderTex.Value, clearShader, 0);
        if (canvasRenderTex != null)
            Graphics.Blit(targetCanvas, canvasRenderTex, clearShader, 1);

        strokeRecorder = new StrokeRecorder();
        var tmp = RenderTexture.active;
        RenderTexture.active = renderTex.Value;
        canvasCache.ReadPixels(new Rect(0, 0, canvasCache.width, canvasCache.height), 0, 0);
        canvasCache.Apply();
        RenderTexture.active = tmp;
    }
    /// <summary>
    /// Starts a blank painting on the given mesh.
    /// </summary>
    public void NewPainting(MeshRenderer worldMesh)
    {
        Debug.Log("Making new painting!");
        // The textures of the previous painting are no longer shown once Finalize gave it its own.
        if (renderTex.Value != null) Destroy(renderTex.Value);
        if (canvasRenderTex != null) Destroy(canvasRenderTex);
        renderTex.Value = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24, RenderTextureFormat.ARGB32);
        renderTex.Value.wrapMode = TextureWrapMode.Clamp;
        renderTex.Value.anisoLevel = 0;
        renderTex.Value.antiAliasing = 1;
        renderTex.Value.filterMode = FilterMode.Point;
        renderTex.Value.autoGenerateMips = false;
        renderTex.Value.useMipMap = false;
        rawImage.texture = renderTex.Value;
        // The mesh's current texture is captured before it is replaced below. Otherwise the
        // composite would read its own output.
        targetCanvas = worldMesh.material.mainTexture;
        canvasRenderTex = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24);
        canvasRenderTex.wrapMode = TextureWrapMode.Clamp;
        canvasRenderTex.Create();
        worldMesh.material.mainTexture = canvasRenderTex;
        Clear();
    }
    /// <summary>
    /// Loads an existing image and its stroke record instead of clearing. canvasCache is not
    /// refreshed here.
    /// </summary>
    public void NewPainting(MeshRenderer worldMesh, Texture fromSource, StrokeRecorder strokeRecord)
    {
        Debug.Log("Making new painting!");
        if (renderTex.Value != null) Destroy(renderTex.Value);
        if (canvasRenderTex != null) Destroy(canvasRenderTex);
        renderTex.Value = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24);
        renderTex.Value.wrapMode = TextureWrapMode.Clamp;
        renderTex.Value.anisoLevel = 0;
        renderTex.Value.antiAliasing = 1;
        renderTex.Value.filterMode = FilterMode.Point;
        renderTex.Value.autoGenerateMips = false;
        renderTex.Value.useMipMap = false;
        rawImage.texture = renderTex.Value;
        targetCanvas = worldMesh.material.mainTexture;
        canvasRenderTex = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24);
        canvasRenderTex.wrapMode = TextureWrapMode.Clamp;
        worldMesh.material.mainTexture = canvasRenderTex;
        // Blit scales fromSource to the canvas size, and the wall composite is done once right
        // away.
        Graphics.Blit(fromSource, renderTex.Value);
        clearShader.SetTexture("_PaintTex", renderTex.Value);
        Graphics.Blit(targetCanvas, canvasRenderTex, clearShader, 1);

        strokeRecorder = strokeRecord;
    }

    /// <summary>
    /// Reactivates the tool that was current when StopPainting ran and syncs the animator's
    /// orientation.
    /// </summary>
    public void BeginPainting()
    {
        currentTool.Activate(passparnim);
        passparnim.SetBool("Portrait", isPortrait);
    }

    public void StopPainting()
    {
        currentTool.Deactivate();
    }

    /// <summary>
    /// Set only in OnEnable; LateUpdate clears it on the first Fire1 release.
    /// </summary>
    private bool isWaitingForProperClick = false;
    private bool pointerLeftCanvas = false;
}
