/*
 * Caches the cell's RectTransform and its LayoutElement, if any, in Awake. UpdateBounds fills the
 * same cache when it is still empty, for example when it is called before Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ScrollCell : MonoBehaviour
{
    public bool isPooled;
    private RectTransform rt;
    private LayoutElement element;

    private void Awake()
    {
        rt = this.transform as RectTransform;
        element = transform.GetComponent<LayoutElement>();
    }

    public void UpdateBounds()
    {
        if(rt == null)
        {
            rt = this.transform as RectTransform;
            element = transform.GetComponent<LayoutElement>();
        }
    }
}
