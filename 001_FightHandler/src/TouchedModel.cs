/*
 * Fits this object's BoxCollider, if it has one, to the mesh bounds of its first child. With no
 * children, it uses a fixed 50×75×50 box at the origin. Subscribers to its event receive an int
 * tag.
 */
using UnityEngine;

public delegate void TouchedModelEventHandle(int tag);

//可以被点击的
class TouchedModel : MonoBehaviour
{
    public event TouchedModelEventHandle ModelTouchedEvent;

    public void ResetColliderSize()
    {
        BoxCollider c = gameObject.GetComponent<BoxCollider>();

        if (c != null)
        {
            // Only the first child is read; if that child has no MeshFilter, the collider keeps
            // its current size.
            if (gameObject.transform.childCount > 0)
            {
                Transform child = gameObject.transform.GetChild(0);
                MeshFilter mesh = child.gameObject.GetComponent<MeshFilter>();

                // 如果能成功获取到 mesh
                if (mesh != null)
                {
                    // This is the center of the mesh bounds. For example, min (-1,0,-2) and max (1,3,2) give
                    // a center of (0,1.5,0).
                    Vector3 center = mesh.mesh.bounds.center;
                    Vector3 bounding = new Vector3(mesh.mesh.bounds.size.x, mesh.mesh.bounds.size.y, mesh.mesh.bounds.size.z);
                    c.center = center;
                    c.size = bounding;
                }
            }
            else
            {
                c.center = new Vector3(0, 0, 0);
                c.size = new Vector3(50, 75, 50);
            }
        }
    }
}
