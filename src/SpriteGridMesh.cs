/*
 * Builds a flat quad mesh covering only the switched-on cells of a GridSizeX by GridSizeY grid,
 * centred on the object's origin. Awake fixes the grid size and allocates CellMap, callers then
 * set cells, and CreateMesh rebuilds the geometry from it, so Awake must run first. SetSprite
 * points the renderer's material at a sprite's texture.
 */
using UnityEngine;

public class SpriteGridMesh : MonoBehaviour
{
    public Sprite sprite;
    public int sortingOrder;
    public MeshFilter Mf;
    public MeshRenderer Mr;
    public Vector2 CellSize;
    public int GridSizeX;
    public int GridSizeY;
    
    public bool[,] CellMap;
    
	private Vector2[] uv;
	private Vector2 MeshSize;
	private Mesh mesh;
	
    private void Awake() 
	{
	    if (null == Mf) {
	        Mf = GetComponent<MeshFilter>();
	    }
	    if (null == Mr) {
	        Mr = GetComponent<MeshRenderer>();
	    }

		// Clamped so the mesh and CellMap never have a zero dimension; CellMap is recreated all
		// false on every Awake.
		GridSizeX = Mathf.Max(1, GridSizeX);
		GridSizeY = Mathf.Max(1, GridSizeY);
		
		MeshSize.x = GridSizeX * CellSize.x;
		MeshSize.y = GridSizeY * CellSize.y;
		
		CellMap = new bool[GridSizeX, GridSizeY];
	}

	public Vector2 GetOffsetInUnits(int x, int y)
	{
	    var sc = transform.localScale;
	    
	    Vector2 halfMeshSize = new Vector2(
	        MeshSize.x * 0.5f * sc.x,
	        MeshSize.y * 0.5f * sc.y
        );
        
		// With CellSize.x 1, GridSizeX 4 and scale 1, cell 0 has its centre at 0.5 against a half
		// width of 2, giving an offset of 1.5, the negated position of that cell's centre relative
		// to the mesh centre.
		Vector2 realCellSize = new Vector2((x * CellSize.x + CellSize.x * 0.5f) * sc.x, (y * CellSize.y + CellSize.y * 0.5f) * sc.y);
		
		Vector2 offset = halfMeshSize - realCellSize;
		return offset;
	}

	public void SetSprite(Sprite sprite)
	{
		Mr.material.SetTexture("_MainTex", sprite.texture);
		Mr.material.SetTextureOffset("_MainTex", sprite.textureRectOffset);

		Mr.sortingOrder = sortingOrder;
	}
    
    public void CreateMesh() {
		if (null == mesh) {
			// Created once and reused; later calls only replace its data.
			Mf.mesh = mesh = new Mesh();
			mesh.name = "Grid mesh";
			mesh.hideFlags = HideFlags.HideAndDontSave;
		}

		int filled = 0;
		
		foreach(bool i in CellMap)
		{
			if (i) filled++;
		}

		Vector3[] vertices = new Vector3[filled * 4];
		int[] triangles = new int[filled * 6];
		uv = new Vector2[filled * 4];
        
        Vector3 verticesOffset = new Vector3(-MeshSize.x / 2f, -MeshSize.y / 2f, 0);
		
		int X = 0, Z = 0;
		for (int inX = 0; inX < GridSizeX; inX ++)
		{
		    for (int inY = 0; inY < GridSizeY; inY ++)
		    {
		        if (!CellMap[inX, inY]) continue;
		        
		        vertices[0 + X] = new Vector3(CellSize.x * inX,     CellSize.y * inY,       0) + verticesOffset;
		        vertices[1 + X] = new Vector3(CellSize.x * (inX+1), CellSize.y * inY,       0) + verticesOffset;
		        vertices[2 + X] = new Vector3(CellSize.x * inX,     CellSize.y * (inY+1),   0) + verticesOffset;
		        vertices[3 + X] = new Vector3(CellSize.x * (inX+1), CellSize.y * (inY+1),   0) + verticesOffset;
		        
		        triangles[0 + Z] = 0 + X;
		        triangles[1 + Z] = 2 + X;
		        triangles[2 + Z] = 1 + X;
		        triangles[3 + Z] = 2 + X;
		        triangles[4 + Z] = 3 + X;
		        triangles[5 + Z] = 1 + X;
		        
                // UVs span the whole texture over the full grid, so with GridSizeX 4 cell 1
                // samples u 0.25 to 0.5 whether or not its neighbours are filled.
                uv[0 + X] = new Vector2((float)inX / GridSizeX,         (float)inY / GridSizeY       );
                uv[1 + X] = new Vector2((float)(inX + 1) / GridSizeX,   (float)inY / GridSizeY       );
                uv[2 + X] = new Vector2((float)inX / GridSizeX,         (float)(inY + 1) / GridSizeY );
                uv[3 + X] = new Vector2((float)(inX+1) / GridSizeX,     (float)(inY + 1) / GridSizeY );
		                
		        X += 4;
		        Z += 6;
            }
		}
		
		// Cleared first because the old triangles may index past the new, shorter vertex array.
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		
		mesh.RecalculateNormals();
	}
}
