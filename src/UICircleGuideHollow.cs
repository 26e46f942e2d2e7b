using Renvoro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UICircleGuideHollow : GuideHollowBase
{
    private float _r;
    private float _scaleR;

    /// <summary>
    /// The hole starts at scale times the circumscribed radius and eases to it. For example, a 200
    /// by 100 rect gives r ≈ 111.8, so scale 3 starts at ≈ 335.
    /// </summary>
    public override void Guide(Canvas canvas, RectTransform target, float scale, float scaleTime,
        TranslateType translateType = TranslateType.Direct, float centerTime = 1,
        UnityAction<GameObject> action = null)
    {
        base.Guide(canvas, target, scale, scaleTime, translateType, centerTime, action);

        //计算半径
        var width = (_targetCorners[3].x - _targetCorners[0].x) / 2;
        var height = (_targetCorners[1].y - _targetCorners[0].y) / 2;
        _r = Mathf.Sqrt(width * width + height * height);
        //计算缩放前的半径
        _scaleR = _r * scale;
        _material.SetFloat("_Slider", _scaleR);
    }

    protected override void Update()
    {
        bool scaling = IsScaling;
        base.Update();
        // base.Update runs first. On the step where the timer reaches 1 it clears IsScaling, and
        // that step writes the final radius.
        if (scaling)
        {
            _material.SetFloat("_Slider", IsScaling ? Mathf.Lerp(_scaleR, _r, _scaleTimer) : _r);
        }
    }
}
