/*
 * Cuts a circular hole in a guide mask around a scene object by writing the hole's centre and
 * radius into the mask material's _Center and _Slider values. Guide picks a path from the object's
 * components. A SpriteRenderer without a SpineModelController gives a fixed hole sized from the
 * sprite. Otherwise the Spine path sizes the hole from the skeleton data and sets IsSpine, and
 * Update then moves the centre with the model each frame and calls the move callback.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameObjectCircleGuideHollow : GuideHollowBase
{
    private float _r;
    private float _height;

    private Canvas _canvas;
    private SpineModelController _spineModel;

    private GameObject _obj;

    public UnityAction _moveAction;


    public bool IsSpine = false;

    /// <summary>
    /// Guide only reaches this when the object is not a plain sprite; a null model means neither
    /// component was found, so the radius is set to zero and tracking stays off.
    /// </summary>
    private void SpineModelGuide(Canvas canvas, SpineModelController spineModel, UnityAction moveAction)
    {
        SpineModelGuideGuide(canvas, spineModel, moveAction);
        _moveAction = moveAction;
        if (spineModel == null)
        {
            _material.SetFloat("_Slider", 0);
            return;
        }
        _canvas = canvas;
        _spineModel = spineModel;
        var width = spineModel.SkeletonData.Width / 2;
        _height = spineModel.SkeletonData.Height / 2;
        // The radius is half the diagonal of the bounds, so the circle encloses the whole box; a
        // half-width of 30 and a half-height of 40 give 50.
        _r = Mathf.Sqrt(width * width + _height * _height);
        _material.SetFloat("_Slider", _r);
        _center = WorldToScreenPoint(_canvas, _spineModel.transform.position);
        _center.y = _center.y + _height;
        _material.SetVector("_Center", _center);
        IsSpine = true;
    }

    public override void Guide(Canvas canvas, GameObject obj, UnityAction moveAction)
    {
        base.Guide(canvas, obj, moveAction);
        _moveAction = moveAction;
        _canvas = canvas;
        _obj = obj;
        IsSpine = false;
        if (obj == null)
        {
            _material.SetFloat("_Slider", 0);
            return;
        }

        var spriteDisplay = obj.GetComponent<SpriteRenderer>();
        var spineModel = obj.GetComponent<SpineModelController>();
        if (spriteDisplay != null && spineModel == null)
        {
            var width = spriteDisplay.size.x * Definition.PIXEL_PER_UNIT / 2;
            _height = spriteDisplay.size.y * Definition.PIXEL_PER_UNIT / 2;
            _r = Mathf.Sqrt(width * width + _height * _height);
            _material.SetFloat("_Slider", _r);
            _center = WorldToScreenPoint(_canvas, _obj.transform.position);
            _material.SetVector("_Center", _center);
            IsSpine = false;
            Debug.Log("SpriteRenderer");
        }
        else
        {
            SpineModelGuide(_canvas, spineModel, moveAction);
            Debug.Log("spineMode");
        }
    }


    protected override void Update()
    {
        // This runs every frame until CloseGuidePanel or a later Guide clears IsSpine, and the
        // callback runs after each centre update.
        if (IsSpine)
        {
            _center = WorldToScreenPoint(_canvas, _spineModel.transform.position);
            _center.y = _center.y + _height;
            _material.SetVector("_Center", _center);
            _moveAction?.Invoke();
        }
    }
}
