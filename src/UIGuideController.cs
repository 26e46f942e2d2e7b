/*
 * Drives the UI guide mask. Guide finds the target RectTransform and hooks the target's Button so
 * that a click closes the guide panel, then SetGuideData picks the rectangle or circle hollow and
 * material and hands the target to it. As an ICanvasRaycastFilter, the mask blocks clicks
 * everywhere except inside the target, and blocks all of them while the hollow is still moving or
 * scaling. The button listener is removed when a new target is chosen or the controller is
 * disabled, so a button closes the panel only while it is the current target.
 */
using System;
using Renvoro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using XLua;
using static GuideHollowBase;

[RequireComponent(typeof(UICircleGuideHollow))]
[RequireComponent(typeof(UIRectGuideHollow))]
[LuaCallCSharp(GenFlag.No)]
public class UIGuideController : MonoBehaviour, ICanvasRaycastFilter
{
    private GuideHollowBase _guideHollowBase;
    public Material RectMat;
    public Material CircleMat;
    private Image _mask;
    private RectTransform _target;
    private Button _targetBtn;
    private Canvas _canvas;
    private Camera _camera;
    private GuideHollowBase.GuideType _guideType;


    public UnityAction OnClickEvent;

    private UnityAction<GameObject> _animAction;

    public Vector3 Center => _guideHollowBase.Center;

    public void CloseGuidePanel()
    {
        transform.parent.gameObject.SetActive(false);
        Debug.Log("close guide panel");
    }

    private void Awake()
    {
        _mask = transform.GetComponent<Image>();
        if (_mask == null)
        {
            throw new System.Exception("mask 初始化失败!");
        }

        if (RectMat == null || CircleMat == null)
        {
            throw new System.Exception("材质未赋值!");
        }

        // Every guided button's click runs OnClickEvent, so any handlers callers add to it run
        // along with the close.
        OnClickEvent += CloseGuidePanel;
    }

    private void SetGuideData(Canvas canvas, RectTransform target, GuideHollowBase.GuideType guideType, float scale,
        float scaleTime, GuideHollowBase.TranslateType translateType, float centerTime, UnityAction<GameObject> action)
    {
        gameObject.SetActive(true);
        _target = target;
        _guideType = guideType;

        // Only Rect and Circle pick a hollow. Spine keeps the previous _guideHollowBase, and takes
        // the circle one before any other type was used.
        switch (guideType)
        {
            case GuideHollowBase.GuideType.Rect:
                _mask.material = RectMat;
                _guideHollowBase = transform.GetComponent<UIRectGuideHollow>();
                break;
            case GuideHollowBase.GuideType.Spine when _guideHollowBase == null:
            case GuideHollowBase.GuideType.Circle:
                _mask.material = CircleMat;
                _guideHollowBase = transform.GetComponent<UICircleGuideHollow>();
                break;
        }

        _guideHollowBase.Guide(canvas, target, scale, scaleTime, translateType, centerTime, action);
    }

    public void Guide(GameObject panel, string childName, GuideHollowBase.GuideType guideType, float scale = 1f,
        float scaleTime = 0, GuideHollowBase.TranslateType translateType = TranslateType.Direct,
        float centerTime = 1,
        UnityAction<GameObject> action = null)
    {
        RectTransform child = null;
        _animAction = action;
        // A null panel reuses the canvas from an earlier call and leaves child null, so the guide
        // shows with no target; if there is no earlier canvas, nothing happens.
        if (panel == null)
        {
            if (_canvas == null)
            {
                Debug.Log("guide panel not");
                return;
            }
        }
        else
        {
            (_canvas, _camera) = Util.GetUiCamera(panel);

            // An empty childName means there is no target; otherwise the path is looked up under
            // the panel and must exist, because the Find result is used directly.
            if (childName.Equals(""))
            {
                child = null;
            }
            else
            {
                child = panel.transform.Find(childName).GetComponent<RectTransform>();
            }
        }

        if (child != null)
        {
            // The earlier guided button no longer closes the panel.
            if (_targetBtn != null)
                _targetBtn.onClick.RemoveListener(OnClickEvent);
            _targetBtn = child.GetComponent<Button>();
            if (_targetBtn != null)
            {
                _targetBtn.onClick.AddListener(OnClickEvent);
            }
            else
            {
                Debug.Log("btn without bind finished event");
            }
        }

        SetGuideData(_canvas, child, guideType, scale, scaleTime, translateType, centerTime, action);
    }

    public void Guide(Canvas canvas, RectTransform target, GuideHollowBase.GuideType guideType, float scale = 1f,
        float scaleTime = 0, GuideHollowBase.TranslateType translateType = TranslateType.Direct,
        float centerTime = 1,
        UnityAction<GameObject> action = null)
    {
        SetGuideData(canvas, target, guideType, scale, scaleTime, translateType, centerTime, action);
    }

    /// <summary>
    /// Returning true lets the mask take the raycast and block it, and returning false lets it
    /// through to whatever lies under the target rectangle; during a slow move, for example, every
    /// click is blocked until IsMoving clears.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (_target == null || _guideHollowBase.IsMoving || _guideHollowBase.IsScaling)
        {
            return true;
        }

        return !RectTransformUtility.RectangleContainsScreenPoint(_target, sp, eventCamera);
    }

    /// <summary>
    /// CloseGuidePanel hides the parent, which leads here and unhooks the button; without this step
    /// the old button would keep closing the panel.
    /// </summary>
    private void OnDisable()
    {
        if (_targetBtn == null)
        {
            return;
        }

        Debug.Log("clear OnClickEvent");
        _targetBtn.onClick.RemoveListener(OnClickEvent);
        _targetBtn = null;
    }
}
