/*
 * Draws a flare as a four-vertex quad mesh that is built once and has its corners rewritten every
 * frame, in edit mode as well, so it faces the main camera, turns by angle about the view axis,
 * and has the colour color*brightness. Initialize creates the mesh only while _mesh is null and
 * otherwise reassigns it to the MeshFilter. UpdateFlare then rewrites vertices and colours. The
 * property setters run both steps, so changes show at once.
 */
using UnityEngine;


[ExecuteInEditMode]
public class FlareRenderer : MonoBehaviour
{
  public Color color;
  public float brightness = 1;
  public float size;
  public float angle;
  
  public Color FlareColor {
  	get { return color; }
  	set{ color = value; Initialize(); UpdateFlare(); }
  }
  public float Size {
  	get { return size; }
  	set { size = value; Initialize(); UpdateFlare(); }
  }
  
  private Mesh _mesh;
  private MeshFilter mf;

  void Start ()
  {
    // Clearing _mesh makes the next Initialize build a fresh mesh.
    _mesh = null;
    
    mf = GetComponent<MeshFilter>();
    mf.mesh = _mesh;
  }

  private void Update()
  {
    Initialize();
    UpdateFlare();
  }

  private void Initialize ()
  {
    if(mf==null) {
    	mf = GetComponent<MeshFilter>();
    }
    if(_mesh!=null)
    {
      mf.mesh = _mesh;
      return;
    }
    _mesh = new Mesh();
    mf.mesh = _mesh;
    _mesh.Clear();
    _mesh.name = "SimpleFlare";
    Vector3[] vertices = new Vector3[4];
    int[] triangles = new int[6];
    Vector2[] uv = new Vector2[4];
    Color[] cols = new Color[4];
    
    // A square with half-width size; UpdateFlare replaces these corners every frame.
    vertices[0] = (Vector3.up - Vector3.right)*size;
    vertices[1] = (Vector3.up + Vector3.right)*size;
    vertices[2] = (-Vector3.up + Vector3.right)*size;
    vertices[3] = (-Vector3.up - Vector3.right)*size;
    
    uv[0] = Vector2.up;
    uv[1] = Vector2.one;
    uv[2] = Vector2.right;
    uv[3] = Vector2.zero;

    // Triangles (0, 2, 1) and (2, 0, 3) cover the quad through the diagonal from 0 to 2.
    triangles[0] = 0;
    triangles[1] = 2;
    triangles[2] = 1;
    triangles[3] = 2;
    triangles[4] = 0;
    triangles[5] = 3;
    
    cols[0] = cols[1] = cols[2] = cols[3] = color*brightness;
    
    _mesh.vertices = vertices;
    _mesh.colors = cols;
    _mesh.uv = uv;
    _mesh.triangles = triangles;
    _mesh.RecalculateNormals();
    _mesh.RecalculateBounds();
  }

  private void UpdateFlare ()
  {
    Vector3[] vertices = new Vector3[4];
    Color[] cols = new Color[4];
    
    Transform view = Camera.main.transform;
    
    // The inverse of rotation and scale, without translation, turns world-space offsets into local
    // vertices, so after the object's transform is applied the corners lie in the camera's
    // up/right plane at world size size.
    Matrix4x4 invert = Matrix4x4.TRS(Vector3.zero, transform.rotation, transform.localScale).inverse;
    
    // angle is in degrees around the camera's forward axis.
    Quaternion rotate = Quaternion.AngleAxis(angle, view.forward);

    vertices[0] = invert * (rotate*(view.up - view.right)*size);
    vertices[1] = invert * (rotate*(view.up + view.right)*size);
    vertices[2] = invert * (rotate*(-view.up + view.right)*size);
    vertices[3] = invert * (rotate*(-view.up - view.right)*size);
    
    cols[0] = cols[1] = cols[2] = cols[3] = color*brightness;
    
    // Only vertices and colours change; uv and triangles remain from Initialize, and the bounds
    // are recalculated to match the moved corners.
    _mesh.vertices = vertices;
    _mesh.colors = cols;
    _mesh.RecalculateBounds();
  }
}
