// Stand-in for Unity's mouse messages to colliders: each frame the nearest 2D collider under Input.mousePosition,
// seen through Camera.main, gets OnMouseOver on its object's scripts, and the object it left gets OnMouseExit.
namespace UnityEngine
{
    static class MouseEvents
    {
        static GameObject s_over;

        static MouseEvents()
        {
            Engine.onUpdate += dt => Send();
            Engine.onReset += () => s_over = null;
        }

        internal static void Hook() { }

        static void Send()
        {
            Camera cam = Camera.main;
            GameObject hit = null;
            float nearest = float.MaxValue;
            if (cam != null)
            {
                Vector2 point = cam.ScreenToWorldPoint(Input.mousePosition);
                foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                {
                    float z = cam.WorldToScreenPoint(c.transform.position).z;
                    if (c.isActiveAndEnabled && z < nearest && c.OverlapPoint(point)) { nearest = z; hit = c.gameObject; }
                }
            }
            if (s_over != null && s_over != hit) s_over.SendMessage("OnMouseExit");
            s_over = hit;
            if (hit != null) hit.SendMessage("OnMouseOver");
        }
    }
}
