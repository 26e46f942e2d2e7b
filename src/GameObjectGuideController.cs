/*
 * Shows a circular guide hole around a scene object. Guide activates this mask, swaps in the
 * circle material and hands the object to the GameObjectCircleGuideHollow on the same GameObject,
 * which sizes and tracks the hole.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using XLua;

[RequireComponent(typeof(GameObjectCircleGuideHollow))]
[LuaCallCSharp(GenFlag.No)]
public class GameObjectGuideController : MonoBehaviour
{
    private GameObjectCircleGuideHollow _gameObjectCircleGuideHollow;
    public Material rectMat;
    public Material circleMat;

    private Canvas _canvas;
    private Camera _camera;

    private Image mask;
    private RectTransform target;
    private Button _targetBtn;

    public UnityAction OnClickEvent;

    public Vector3 Center => _gameObjectCircleGuideHollow.Center;

    public void CloseGuidePanel()
    {
        // Clearing IsSpine stops the hollow's per-frame tracking and move callbacks before the
        // panel is hidden.
        _gameObjectCircleGuideHollow.IsSpine = false;
        transform.parent.gameObject.SetActive(false);
    }

    private void Awake()
    {
        mask = transform.GetComponent<Image>();
        if (mask == null)
        {
            throw new System.Exception("mask 初始化失败!");
        }

        if (rectMat == null || circleMat == null)
        {
            throw new System.Exception("材质未赋值!");
        }

        _gameObjectCircleGuideHollow = transform.GetComponent<GameObjectCircleGuideHollow>();
    }

    public void Guide(GameObject canvasObj, GameObject obj, UnityAction moveAction = null)
    {
        gameObject.SetActive(true);
        // The circle material is assigned before the hollow reads the Image material, so the
        // hollow writes its values into it.
        mask.material = circleMat;
        // The canvas and camera come from the first canvasObj only, and later calls reuse them.
        if (_canvas == null)
        {
            (_canvas, _camera) = Util.GetUiCamera(canvasObj);
        }

        _gameObjectCircleGuideHollow.Guide(_canvas, obj, moveAction);
    }
}
