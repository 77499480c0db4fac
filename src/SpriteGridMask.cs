/*
 * Builds a grid mask texture with PixelsPerCell pixels per cell and binds it to the sprite's
 * material under TextureParamName. SetSprite maps the fractional MaskRect onto the sprite in
 * scaled pixels for the offset helpers. It also sets the mask's texture offset and scale on the
 * material. SetCell paints whole cells, and changes appear only after Apply uploads them.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class SpriteGridMask : MonoBehaviour 
{
	public SpriteRenderer Sr;
	public string TextureParamName = "_MaskTex";
	public int GridSizeX = 0;
	public int GridSizeY = 0;
	public int PixelsPerCell = 1;
	public FilterMode TexFilterMode = FilterMode.Point;
	public TextureWrapMode TexWrapMode = TextureWrapMode.Clamp;

	public Rect MaskRect;
	
	Texture2D _maskTex;
	Rect _maskRect;
	Rect _maskRectInPixels;
	
	int texSizeX;
	int texSizeY;
	
	void Awake()
	{
		if (Sr == null)
		{
			Sr = GetComponent<SpriteRenderer> ();
		}
		
		GridSizeX = Mathf.Max (1, GridSizeX);
		GridSizeY = Mathf.Max (1, GridSizeY);
		
		texSizeX = GridSizeX * PixelsPerCell;
		texSizeY = GridSizeY * PixelsPerCell;
		
		_maskTex = new Texture2D (texSizeX, texSizeY, TextureFormat.RGBA32, false);
		_maskTex.filterMode = TexFilterMode;
		_maskTex.wrapMode = TexWrapMode;
		
		// Every pixel starts clear, so no cell is active at first.
		for (int x = 0; x < texSizeX; ++x) 
		{
			for (int y = 0; y < texSizeY; ++y) 
			{
				_maskTex.SetPixel (x, y, Color.clear);
			}
		}
	}
	
	/// <summary>
	/// Both offset helpers read _maskRectInPixels, which only SetSprite fills, so call SetSprite
	/// first.
	/// </summary>
	public Vector2 GetOffsetInUnits(int x, int y)
	{
		var localScale = Sr.transform.localScale;
		
		// sprite pivot
		var pivotCoord = new Vector2 (Sr.sprite.pivot.x * localScale.x, Sr.sprite.pivot.y * localScale.y);
		
		// cell size in pixels
		var cellSizeInPixels = new Vector2 (_maskRectInPixels.width / GridSizeX, _maskRectInPixels.height / GridSizeY);
		
		// offset in pixels from sprite pivot
		var offsetInPixels = _maskRectInPixels.min + new Vector2(x * cellSizeInPixels.x + cellSizeInPixels.x * 0.5f, y * cellSizeInPixels.y + cellSizeInPixels.y * 0.5f);
		
		// Measured from the cell center back to the pivot: a 100-pixel gap at 100 pixels per unit
		// is 1 unit.
		var offsetInUnitsPixels = pivotCoord - offsetInPixels;

		return new Vector2(offsetInUnitsPixels.x / Sr.sprite.pixelsPerUnit, offsetInUnitsPixels.y / Sr.sprite.pixelsPerUnit);
	}
	
	public Vector2 GetOffsetInPixels(int x, int y)
	{
		// Returns the cell's lower-left corner, not its center. A 200-pixel-wide region over 4
		// columns puts column 1 at min.x + 50.
		return _maskRectInPixels.min + new Vector2(x * _maskRectInPixels.width / GridSizeX, y * _maskRectInPixels.height / GridSizeY);
	}
	
	public void SetSprite(Sprite sprite)
	{
		Sr.sprite = sprite;
		UpdateMaskRect(MaskRect);
	}
	
	void UpdateMaskRect(Rect rect)
	{
		var srSpriteRect = Sr.sprite.rect;
		
		var localScale = Sr.transform.localScale;
		
		_maskRect = rect;
		
		// Values are truncated to whole pixels: width 0.5 on a 256-pixel sprite at scale 2 gives
		// 256.
		_maskRectInPixels = new Rect((int)(rect.x * srSpriteRect.width * localScale.x), (int)(rect.y * srSpriteRect.height * localScale.y), (int)(rect.width * srSpriteRect.width * localScale.x), (int)(rect.height * srSpriteRect.height * localScale.y));

		Sr.material.SetTextureOffset(TextureParamName, -_maskRect.min);
		Sr.material.SetTextureScale(TextureParamName, new Vector2(1f / _maskRect.size.x, 1f / _maskRect.size.y));
	}
	
	public void SetCell(int x, int y, bool active)
	{
		// Cells at or past the grid size are ignored, as are calls made before the texture exists.
		if (_maskTex != null && x < GridSizeX && y < GridSizeY)
		{
			var color = active ? Color.red : Color.clear;
			
			var sx = x * PixelsPerCell;
			var sy = y * PixelsPerCell;
			
			for (int i = 0; i < PixelsPerCell; ++i) 
			{
				for (int j = 0; j < PixelsPerCell; ++j) 
				{
					_maskTex.SetPixel (sx + i, sy + j, color);
				}
			}
		}
	}
	
	/// <summary>
	/// SetPixel edits only the CPU copy, so batch SetCell calls and upload them once here.
	/// </summary>
	public void Apply()
	{
		if (_maskTex != null)
		{
			_maskTex.Apply ();
		}
		
		if (Sr == null)
		{
			Sr = GetComponent<SpriteRenderer> ();
		}
		
		Sr.material.SetTexture (TextureParamName, _maskTex);
	}
}
