/*
 * Spray-can brush that paints by running the canvas texture through a spray shader on every frame
 * the button is held. Construct builds the spray and cursor materials and a random noise texture
 * that the spray shader receives. A stroke latches on once the held pointer enters the canvas rect
 * and lasts until release. While no stroke is active, a touch over part of a notification ends the
 * update early. The spray also drives animator parameters, a start-loop-end sound sequence and the
 * stroke recorder, and the cursor is drawn through the cursor shader into a render texture sized
 * to the brush.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class SprayBrushTool: BrushTool
{
    public override void Construct()
    {
        base.Construct();

        sprayShader = new Material(Shader.Find("Hidden/SprayCanShader"));
        // Intensity reaches the shader only here, so later changes to the field have no effect
        // until Construct runs again.
        sprayShader.SetFloat("_SprayIntensity", sprayIntensity);
        cursorShader = new Material(Shader.Find("Hidden/CursorShader"));
        cursorTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);

        if (brushTexture != null)
        {
            Destroy(brushTexture);
        }
        RectTransform rt = GetComponent<RectTransform>();
        // One pixel per unit of the tool's rect, each with random RGB, giving the shader a fixed
        // noise pattern.
        brushTexture = new Texture2D((int)rt.rect.width, (int)rt.rect.height, TextureFormat.ARGB32, false);
        brushTexture.SetPixels(
            brushTexture.GetPixels()
                        .Select(v => new Color(
                                  Random.Range(0f, 1f),
                                  Random.Range(0f, 1f),
                                  Random.Range(0f, 1f)))
                        .ToArray()
        );
        brushTexture.Apply();
        sprayShader.SetTexture("_SprayTex", brushTexture);
    }

    public override void OnCanvasFlipChange(bool isPortrait)
    {
        // Portrait sets _Flip to 0, landscape to 1.
        cursorShader.SetInt("_Flip", isPortrait ? 0 : 1);
    }

    protected override void OnDrawUpdate(Vector2 canvasMousePos, Vector2 rectSize, StrokeRecorder strokeRecorder)
    {
        if (Input.GetButton("Fire1") && !beginPainting)
        {
            var raycastResults = new List<RaycastResult>();
            var data = new PointerEventData(EventSystem.current);
            data.position = Input.touches[0].position;
            EventSystem.current.RaycastAll(data, raycastResults);
            Debug.Log("Hit count: " + raycastResults.Count);
            // Hits are scanned in order: a hit on a child of a NotificationInstance, but not on
            // the instance itself, ends the update before painting. Reaching a CanvasPainter first
            // ends the scan, and painting proceeds.
            foreach(var ray in raycastResults)
            {
                if(ray.gameObject.GetComponentInParent<NotificationInstance>() && !ray.gameObject.GetComponent<NotificationInstance>())
                {
                    return;
                }
                if(ray.gameObject.GetComponent<CanvasPainter>())
                {
                    break;
                }
            }
        }
        if (Input.GetButton("Fire1") && !beginPainting)
        {
            Rect rect = new Rect(Vector2.zero, rectSize);
            // The stroke starts only when the pointer is inside the rect from (0,0) to rectSize;
            // once latched, it continues even if the pointer leaves.
            if (rect.Contains(canvasMousePos))
            {
                beginPainting = true;
            }
        }
        if (Input.GetButton("Fire1"))
        {
            // Canvas position as a fraction of the rect: x 300 in a 600-wide rect gives 0.5.
            Vector2 normalizedMousePos = new Vector2(
                canvasMousePos.x / rectSize.x,
                canvasMousePos.y / rectSize.y
            );
            if (beginPainting)
            {
                sprayShader.SetFloat("_Delta", Time.deltaTime);
                // Seeding with Time.time changes the spray pattern every frame.
                sprayShader.SetFloat("_RandomSeed", Time.time);
                sprayShader.SetVector("_MousePos", normalizedMousePos);
                sprayShader.SetFloat("_WidthFactor", rectSize.x / rectSize.y);
                // Sorting by random keys and taking the first picks one of the four unit vectors
                // at random each frame.
                sprayShader.SetVector("_SpraySelector", new[]{
                    new Vector4(1, 0, 0, 0),
                    new Vector4(0, 1, 0, 0),
                    new Vector4(0, 0, 1, 0),
                    new Vector4(0, 0, 0, 1),
                }.OrderBy(v => Random.Range(0f, 1f)).First());
                // One Blit cannot read and write the canvas at once, so the spray result goes to a
                // temporary first and is then copied back.
                var temporary = GetTemporary();
                Graphics.Blit(canvasTexture, temporary, sprayShader);
                Graphics.Blit(temporary, canvasTexture);
                RenderTexture.ReleaseTemporary(temporary);
                RectTransform cr = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                var pos = Input.touches[0].position;
                // Recorded from the first touch, scaled by canvas rect size over canvas texture
                // size, then by 3.
                strokeRecorder.UpdateStroke(new Vector2(
                    (pos.x * cr.sizeDelta.x) / canvasTexture.width,
                    (pos.y * cr.sizeDelta.y) / canvasTexture.height
                ) * 3);
            }
            // Maps 0–1 to −1–1 for the animator: x at 0.75 gives 0.5.
            passparnim.SetFloat("Horizontal", (canvasMousePos.x / rectSize.x - 0.5f) * 2);
            passparnim.SetFloat("Vertical", (canvasMousePos.y / rectSize.y - 0.5f) * 2);
            // Sound runs while the pointer stays within 40% of the rect size beyond any edge and
            // stops once it leaves that band.
            if (beginPainting && normalizedMousePos.x >= -0.4f && normalizedMousePos.x <= 1.4f && normalizedMousePos.y >= -0.4f && normalizedMousePos.y <= 1.4f && !spraySoundRunning)
            {
                StartCoroutine(StartSpraySound());
            }
            if(normalizedMousePos.x < -0.4f || normalizedMousePos.x > 1.4f || normalizedMousePos.y < -0.4f || normalizedMousePos.y > 1.4f){
                if(spraySoundRunning){
                    StopSpraySound();
                }
            }

        }
        if (Input.GetButtonDown("Fire1"))
        {
            passparnim.SetBool("OnCanvas", true);
        }
        // Release ends the latch, stops the sound and closes the recorded stroke.
        if (Input.GetButtonUp("Fire1"))
        {
            beginPainting = false;
            if(spraySoundRunning){
                StopSpraySound();
            }
            strokeRecorder.DumpStroke();
            passparnim.SetBool("OnCanvas", false);
        }
    }

    protected override void OnActivate(Animator passparnim)
    {
        this.passparnim = passparnim;
        // One pixel as a fraction of the rect height: height 500 gives 0.002.
        sprayShader.SetFloat("_PixelSize", 1 / GetComponent<RectTransform>().rect.height);
        cursorShader.SetTexture("_CursorTex", brushTexture);
        MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.SprayCanUsed);
        switch (QualitySettings.GetQualityLevel())
        {
        case 0: // very low
            break;
        case 1: // low
            break;
        case 2: // medium
            break;
        case 3: // high
            break;
        case 4: // very high
            break;
        case 5: // ultra high
            break;
        }
        sprayShader.SetFloat("_Scaling", 1);
        Debug.Log(sprayShader.GetFloat("_Scaling"));
    }

    protected override void OnBrushSizeChange(float newSize)
    {
        sprayShader.SetFloat("_BrushSize", newSize);
        // _Ratio is the brush diameter over the noise texture width.
        cursorShader.SetFloat("_Ratio", (newSize * 2) / brushTexture.width);
        float scale = GetComponentInParent<Canvas>().scaleFactor;
        // Cursor size in pixels, at least 1: size 10 at scale factor 1.5 gives 30.
        int blitSize = (int)Mathf.Max(newSize * 2 * scale, 1);
        if (cursorBlitTexture != null)
        {
            Destroy(cursorBlitTexture);
        }
        cursorBlitTexture = new RenderTexture(blitSize, blitSize, 24, RenderTextureFormat.ARGB32);
        // Resized to match so GetCursorImage can read the whole blit target back into it.
        cursorTexture.Resize(blitSize, blitSize, TextureFormat.ARGB32, false);
    }

    protected override void OnColorChange(Color newColor)
    {
        sprayShader.SetColor("_BrushColor", newColor);
    }

    protected override void OnDeactivate()
    {
    }

    protected override void Start()
    {
    }

    public override void RenderCursor(RenderTexture target, float cursorSize)
    {
        // Cursors of size 20 or less use shader pass 1, larger ones pass 0.
        Graphics.Blit(Texture2D.whiteTexture, target, cursorShader, cursorSize <= 20 ? 1 : 0);
    }

    IEnumerator StartSpraySound(){
        // Waits for the start clip's length, then starts the loop only if no stop came in between.
        var startTime = sprayStartSource.clip.length;
        spraySoundRunning = true;
        sprayStartSource.Play();
        yield return new WaitForSeconds(startTime);
        if(spraySoundRunning){
            sprayLoopSource.Play();
        }
        yield return null;
    }

    void StopSpraySound(){
        // Clearing the flag first keeps a pending StartSpraySound from starting the loop
        // afterwards.
        spraySoundRunning = false;
        sprayLoopSource.Stop();
        sprayEndSource.Play();
    }

    protected override Texture2D GetCursorImage(Vector2 size, Texture2D cursorSample)
    {
        // Pass 1 for widths up to 20, pass 3 above.
        Graphics.Blit(cursorSample, cursorBlitTexture, cursorShader, cursorBlitTexture.width <= 20 ? 1 : 3);
        var active = RenderTexture.active;
        // ReadPixels reads from the active render texture, so the blit target is made active and
        // the previous one restored afterwards.
        RenderTexture.active = cursorBlitTexture;
        cursorTexture.ReadPixels(new Rect(Vector2.zero, size), 0, 0);
        cursorTexture.Apply(false);
        RenderTexture.active = active;
        return cursorTexture;
    }

    Material sprayShader;
    [SerializeField][Range(0.01f, 0.3f)]
    private float sprayIntensity = 0.02f;
    [SerializeField]
    private AudioSource sprayLoopSource;
    [SerializeField]
    private AudioSource sprayStartSource;
    [SerializeField]
    private AudioSource sprayEndSource;
    Texture2D brushTexture;
    Material cursorShader;
    Animator passparnim;

    Texture2D cursorTexture;
    RenderTexture cursorBlitTexture;
    /// <summary>
    /// Stays true for the rest of the press once the pointer enters the canvas.
    /// </summary>
    bool beginPainting = false;
    bool spraySoundRunning = false;
}
