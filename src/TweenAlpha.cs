/*
 * Fades a CanvasGroup from the from value to the to value over the tween duration with DOTween,
 * and gets the CanvasGroup on demand.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[AddComponentMenu("Tween/Tween Alpha")]
public class TweenAlpha : TweenBase
{
    [Space(5)] [Header("Alpha")] public float from;

    public float to = 1;

    public bool startVisible = true;

    CanvasGroup m_canvas;

    /// <summary>
    /// BlackList keeps this method out of the generated Lua bindings; it only restores the start
    /// alpha.
    /// </summary>
    [BlackList]
    public void Reset()
    {
        if (!m_canvas)
        {
            m_canvas = gameObject.GetComponentDefault<CanvasGroup>();
        }

        m_canvas.alpha = from;
    }

    protected override Tweener OnTween()
    {
        if (!m_canvas)
        {
            m_canvas = gameObject.GetComponentDefault<CanvasGroup>();
        }

        //显示隐藏对象
        if (startVisible)
        {
            gameObject.SetActive(true);
        }

        // With currentAsFrom set, the fade continues from the present alpha instead of jumping to
        // from.
        float tmpFrom = currentAsFrom ? m_canvas.alpha : from;
        m_canvas.alpha = tmpFrom;

        return m_canvas.DOFade(to, m_duration);
    }
}
