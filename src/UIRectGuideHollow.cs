/*
 * Sizes a rectangular hole through the material's _SliderX and _SliderY half sizes: Guide sets
 * them to the target's half sizes times scale, then Update eases them to the target's own half
 * sizes by _scaleTimer.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Renvoro
{
    /// <summary>
    /// The rectangle form of UICircleGuideHollow: the hole's half width and half height start at
    /// scale times the target's and ease to the target's over scaleTime.
    /// </summary>
    public class UIRectGuideHollow : GuideHollowBase
    {
        private float _halfWidth;
        private float _halfHeight;
        private float _scaleHalfWidth;
        private float _scaleHalfHeight;

        public override void Guide(Canvas canvas, RectTransform target, float scale, float scaleTime,
            TranslateType translateType = TranslateType.Direct, float centerTime = 1,
            UnityAction<GameObject> action = null)
        {
            base.Guide(canvas, target, scale, scaleTime, translateType, centerTime, action);

            // Half the x span from corner 0 to corner 3 and half the y span from corner 0 to 1; a
            // 200 by 100 target with scale 3 starts at 300 by 150 and eases to 100 by 50.
            _halfWidth = (_targetCorners[3].x - _targetCorners[0].x) / 2;
            _halfHeight = (_targetCorners[1].y - _targetCorners[0].y) / 2;
            _scaleHalfWidth = _halfWidth * scale;
            _scaleHalfHeight = _halfHeight * scale;
            _material.SetFloat("_SliderX", _scaleHalfWidth);
            _material.SetFloat("_SliderY", _scaleHalfHeight);
        }

        protected override void Update()
        {
            // Read before base.Update so that on the frame IsScaling turns false, t becomes 1 and
            // the hole lands exactly on the target's size.
            bool scaling = IsScaling;
            base.Update();
            if (scaling)
            {
                float t = IsScaling ? _scaleTimer : 1f;
                _material.SetFloat("_SliderX", Mathf.Lerp(_scaleHalfWidth, _halfWidth, t));
                _material.SetFloat("_SliderY", Mathf.Lerp(_scaleHalfHeight, _halfHeight, t));
            }
        }
    }
}
