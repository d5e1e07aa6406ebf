/*
 * Base class for painting tools on a CanvasPainter object. Construct caches the painter and
 * follows its render texture. Activate subscribes to color and brush size and pushes their current
 * values, and Deactivate unsubscribes. Construct must run before Activate, since Activate uses the
 * cached painter. DrawUpdate forwards each frame's pointer position to the subclass.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasPainter))]
public abstract class BrushTool : MonoBehaviour
{
	private CanvasPainter canvasPainter;
	/// <summary>
	/// Null if the RawImage's texture is not a RenderTexture, because of the as cast.
	/// </summary>
	protected RenderTexture canvasTexture;
	public abstract void OnCanvasFlipChange(bool isPortrait);

	protected abstract void OnActivate(Animator passparnim);
	protected abstract void OnDeactivate();
	
	protected abstract void OnColorChange(Color newColor);
	protected abstract void OnBrushSizeChange(float newSize);

	public abstract void RenderCursor(RenderTexture target, float cursorSize);
	protected abstract Texture2D GetCursorImage(Vector2 size, Texture2D cursorSample);

	protected abstract void OnDrawUpdate(Vector2 canvasMousePos, Vector2 rectSize, StrokeRecorder strokeRecorder);

	[SerializeField] private Color defaultCursorColorNegative = new Color(0.9f, 0.9f, 0.9f);

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}
	
	public virtual void Construct()
	{
		canvasPainter = GetComponent<CanvasPainter>();

		canvasPainter.renderTex.AddListener(OnRenderTextureUpdate);
	}

	public void Activate(Animator passparnim)
	{
		canvasPainter.color.AddListener(OnColorChange);
		canvasPainter.brushSize.AddListener(OnBrushSizeChange);

		canvasTexture = GetComponent<RawImage>().mainTexture as RenderTexture;
		
		// The subclass hook runs before the current color and size are sent, so OnBrushSizeChange
		// can use state set in OnActivate.
		OnActivate(passparnim);

		OnColorChange(canvasPainter.color.Value);
		OnBrushSizeChange(canvasPainter.brushSize.Value);
	}

	public void Deactivate()
	{
		canvasPainter.color.RemoveListener(OnColorChange);
		canvasPainter.brushSize.RemoveListener(OnBrushSizeChange);
		
		OnDeactivate();
	}

	/// <summary>
	/// Returns a temporary holding a copy of the canvas; callers release it with
	/// RenderTexture.ReleaseTemporary.
	/// </summary>
	protected RenderTexture GetTemporaryCopy()
	{
		RenderTexture renderTex = RenderTexture.GetTemporary(canvasTexture.width, canvasTexture.height, 24);
		renderTex.wrapMode = TextureWrapMode.Clamp;
		Graphics.Blit(canvasTexture, renderTex);
		return renderTex;
	}
	
	/// <summary>
	/// Same size as the canvas, but its contents are not set; point filtering and no anti-aliasing
	/// keep pixels unblended.
	/// </summary>
	protected RenderTexture GetTemporary()
	{
		RenderTexture renderTex = RenderTexture.GetTemporary(canvasTexture.width, canvasTexture.height, 24);
		renderTex.wrapMode = TextureWrapMode.Clamp;

		renderTex.anisoLevel = 0;
		
		renderTex.antiAliasing = 1;
		renderTex.filterMode = FilterMode.Point;
		
		return renderTex;
	}

	protected virtual void OnRenderTextureUpdate(RenderTexture tex)
	{
		canvasTexture = tex;
	}

	public void DrawUpdate(Vector2 canvasMousePos, Vector2 rectSize, StrokeRecorder strokeRecorder)
	{
		OnDrawUpdate(canvasMousePos, rectSize, strokeRecorder);
	}
}
