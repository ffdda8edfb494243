/*
 * Builds an optional flat rectangle mesh in the object's local XY plane, and every frame turns the
 * object toward the main camera in the way billboardType selects. Start builds the mesh only when
 * isCreatePlane is set, and Update runs the rotation each frame.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Billboard : MonoBehaviour
{
    public BILLBOARD_TYPE billboardType;
    public bool isCreatePlane;
    public float width;
    public float height;
    
    protected Vector3 moveDir = Vector3.zero;
    protected Vector3 center = Vector3.zero;
    
    public Vector3 MoveDir
    {
        get { return moveDir; }
        set { moveDir = value; }
    }
    
    public void Start()
    {
        if (isCreatePlane)
        {
            CreateBillboard();
        }
    }
    
    public void CreateBillboard()
    {
        MeshFilter mFilter = GetComponent<MeshFilter>();
        Mesh myMesh = new Mesh();
        // Each call assigns a fresh Mesh, replacing whatever mesh the filter held.
        mFilter.mesh = myMesh;

        Vector3[] vertices = new Vector3[4];
        // Corners go bottom-left, bottom-right, top-left, top-right. With width 2, height 1 and a
        // zero center, they are (-1,-0.5), (1,-0.5), (-1,0.5) and (1,0.5).
        vertices[0] = new Vector3(center.x - width / 2, center.y - height / 2, 0);
        vertices[1] = new Vector3(center.x + width / 2, center.y - height / 2, 0);
        vertices[2] = new Vector3(center.x - width / 2, center.y + height / 2, 0);
        vertices[3] = new Vector3(center.x + width / 2, center.y + height / 2, 0);
        myMesh.vertices = vertices;
        
        int[] indices = new int[6];
        // Two triangles, 0-1-2 and 2-1-3, share the edge between vertices 1 and 2 and cover the
        // rectangle.
        indices[0] = 0;
        indices[1] = 1;
        indices[2] = 2;
        indices[3] = 2;
        indices[4] = 1;
        indices[5] = 3;
        myMesh.triangles = indices;
        
        Vector3[] normals = new Vector3[4];
        normals[0] = Vector3.forward;
        normals[1] = Vector3.forward;
        normals[2] = Vector3.forward;
        normals[3] = Vector3.forward;
        myMesh.normals = normals;

        Vector2[] uvs = new Vector2[4];
        // Each UV matches its vertex's corner, so the whole texture covers the quad once.
        uvs[0] = new Vector2(0, 0);
        uvs[1] = new Vector2(1, 0);
        uvs[2] = new Vector2(0, 1);
        uvs[3] = new Vector2(1, 1);
        myMesh.uv = uvs;
    }
    
    public void Update()
    {
        _Update_Billboard_Rotation();
    }
    
    private void _Update_Billboard_Rotation()
    {
        switch (billboardType)
        {
            case BILLBOARD_TYPE.ORIENTED_VIEWPOINT:
                {
                    Camera camara = Camera.main.camera;

                    // The object's forward axis points at the camera, turning freely about every
                    // axis.
                    transform.LookAt(camara.transform);
                }
                break;
            case BILLBOARD_TYPE.SURROUND_X_AXIS_ONLY:
                {
                    Camera camara = Camera.main.camera;
                    Vector3 viewDir = camara.transform.position - transform.position;
                    viewDir.y = viewDir.z = 0;
                    // The target is the camera position with its x replaced by the object's x, so
                    // the object turns only about X. For an object at the origin and a camera at
                    // (3,4,5), the target is (0,4,5).
                    transform.LookAt(camara.transform.position - viewDir);
                }
                break;
            case BILLBOARD_TYPE.SURROUND_Y_AXIS_ONLY:
                {
                    // Rotation is skipped when there is no main camera.
                    if (Camera.main != null)
                    {
                        Camera camara = Camera.main.camera;
                        Vector3 viewDir = camara.transform.position - transform.position;
                        viewDir.x = viewDir.z = 0;
                        // The target keeps the object's height, so the object turns only about Y.
                        transform.LookAt(camara.transform.position - viewDir);
                    }
                }
                break;
        }
    }
}
