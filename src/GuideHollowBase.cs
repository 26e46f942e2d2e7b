/*
 * Base class for guide masks that cut a hole in an Image's material by writing a centre into its
 * _Center vector, while subclasses add the hole's size. The RectTransform Guide converts the
 * target's world corners into canvas-local points and takes their midpoint. It then either writes
 * the centre at once or starts a timed slide. Update advances two normalised timers: a scale timer
 * that subclasses read to animate the size, and a move timer that lerps _Center and calls the
 * finish callback with the target when it reaches 1.
 */
using Renvoro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GuideHollowBase : MonoBehaviour
{
    protected Material _material;
    protected Vector3 _center;
    protected RectTransform _target;
    protected bool isInit = false;

    protected UnityAction<GameObject> _animAction;

    /// <summary>
    /// 目标中心点
    /// </summary>
    public Vector3 Center
    {
        get
        {
            // Before any Guide call no material is bound, so the centre reads as zero.
            if (_material == null)
            {
                return Vector3.zero;
            }

            return _material.GetVector("_Center");
        }
    }

    /// <summary>
    /// 目标角落坐标
    /// 0左下，1左上，2右上，3右下
    /// </summary>
    protected Vector3[] _targetCorners = new Vector3[4];

    /// <summary>
    /// 缩放计时器
    /// </summary>
    protected float _scaleTimer;

    /// <summary>
    /// 缩放时间
    /// </summary>
    protected float _scaleTime;

    /// <summary>
    /// 正在缩放
    /// </summary>
    public bool IsScaling = false;

    private Vector3 _startCenter;

    private float _centerTimer;

    private float _centerTime;

    public bool IsMoving = false;

    protected virtual void Update()
    {
        if (IsScaling)
        {
            // Dividing by the duration makes the timer run from 0 to 1, so a scaleTime of 0.5
            // finishes after half a second; a zero duration with a positive frame time gives an
            // infinite step that ends on the first frame.
            _scaleTimer += Time.deltaTime / _scaleTime;
            if (_scaleTimer >= 1)
            {
                _scaleTimer = 0;
                IsScaling = false;
            }
        }

        if (IsMoving)
        {
            _centerTimer += Time.deltaTime / _centerTime;
            // Vector3.Lerp clamps the timer, so the last frame lands exactly on _center.
            _material.SetVector("_Center", Vector3.Lerp(_startCenter, _center, _centerTimer));
            if (_centerTimer >= 1)
            {
                _centerTimer = 0;
                IsMoving = false;
                _animAction?.Invoke(_target.gameObject);
            }
        }
    }

    public enum GuideType
    {
        Rect,
        Circle,
        Spine
    }

    public enum TranslateType
    {
        Direct,
        Slow
    }

    public virtual void Guide(Canvas canvas, RectTransform target, float scale, float scaleTime,
        TranslateType translateType = TranslateType.Direct, float centerTime = 1,
        UnityAction<GameObject> action = null)
    {
        _material = transform.GetComponent<Image>().material;
        _target = target;
        _animAction = action;
        if (target != null)
        {
            target.GetWorldCorners(_targetCorners);
            for (int i = 0; i < _targetCorners.Length; i++)
            {
                _targetCorners[i] = WorldToScreenPoint(canvas, _targetCorners[i]);
            }

            // Corner 0 is bottom-left, 1 is top-left and 3 is bottom-right, so corners (100,200),
            // (100,260) and (300,200) give a centre of (200,230).
            _center.x = _targetCorners[0].x + (_targetCorners[3].x - _targetCorners[0].x) / 2;
            _center.y = _targetCorners[0].y + (_targetCorners[1].y - _targetCorners[0].y) / 2;
            switch (translateType)
            {
                case TranslateType.Direct:
                    _material.SetVector("_Center", _center);
                    break;
                case TranslateType.Slow:
                    // The first slide on this component starts from zero, and later slides start
                    // from wherever the previous hole is.
                    if (!isInit)
                    {
                        _material.SetVector("_Center", Vector2.zero);
                        isInit = true;
                    }

                    _startCenter = _material.GetVector("_Center");
                    IsMoving = true;
                    _centerTimer = 0;
                    _centerTime = centerTime;
                    break;
            }

            _scaleTimer = 0;
            _scaleTime = scaleTime;
            IsScaling = true;
        }
        else
        {
            // Without a target, the centre and corners are zeroed, no timers start and a running
            // move stops, so subclasses compute a zero-size hole.
            _center = Vector3.zero;
            IsMoving = false;

            _targetCorners[0] = Vector3.zero;
            _targetCorners[1] = Vector3.zero;
            _targetCorners[2] = Vector3.zero;
            _targetCorners[3] = Vector3.zero;
        }
    }

    protected void SpineModelGuideGuide(Canvas canvas, SpineModelController spineModel, UnityAction moveAction)
    {
        _material = transform.GetComponent<Image>().material;
        _material.SetVector("_Center", _center);
    }

    public virtual void Guide(Canvas canvas, GameObject obj, UnityAction moveAction)
    {
        _material = transform.GetComponent<Image>().material;
        _material.SetVector("_Center", _center);
    }

    /// <summary>
    /// Maps a world point to screen pixels through the canvas camera, then to a point in the canvas
    /// RectTransform's local space, which is the space every _Center value on this component is
    /// written in.
    /// </summary>
    protected Vector2 WorldToScreenPoint(Canvas canvas, Vector3 world)
    {
        var screen = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, world);

        Vector2 locationPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.GetComponent<RectTransform>(), screen, canvas.worldCamera, out locationPoint);
        return locationPoint;
    }
}
