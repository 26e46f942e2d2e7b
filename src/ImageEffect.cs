/*
 * Applies a gray, half-gray or brightened look to every UI Graphic under a GameObject, inactive
 * ones included, or returns them to their default material. It does this by swapping each
 * Graphic's material for one of three shared materials built from the "UI/MDefault" shader. Each
 * material is created lazily on first use, and its instance id is cached so graphics already using
 * it are skipped. Callers use Get to find or add the component, then SetEffect or the EffectType
 * property. Integers that are not an EImgEffect value fall back to Normal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ImageEffect : MonoBehaviour
{
    /// <summary>
    /// These materials are static, so every ImageEffect in the scene shares the same three
    /// instances; the properties below build them.
    /// </summary>
    private static Material _grayImgMat = null;
    private static Material _halfGrayImgMat = null;
    private static Material _lightImgMat = null;
    /// <summary>
    /// These ids stay at int.MaxValue until the matching material is built; the change methods
    /// compare each graphic's current material id against them.
    /// </summary>
    private static int _grayMatInstanceId = int.MaxValue;
    private static int _halfGrayMatInstanceId = int.MaxValue;
    private static int _lightMatInstanceId = int.MaxValue;
    /// <summary>
    /// Returns null for a null object; otherwise it returns the existing component or adds one, and
    /// DisallowMultipleComponent keeps it to one per object.
    /// </summary>
    public static ImageEffect Get(GameObject obj)
    {
        if (obj == null)
        {
            return null;
        }
        ImageEffect effect = obj.GetComponent<ImageEffect>();
        if (effect == null)
        {
            effect = obj.AddComponent<ImageEffect>();
        }
        return effect;
    }

    /// <summary>
    /// Builds the gray material on first access with _Gray 1 and _LightValue 1. If the shader is
    /// missing it returns null without caching anything, so the next access tries again.
    /// </summary>
    private static Material GrayMaterial
    {
        get
        {
            if (_grayImgMat == null)
            {
                Shader shader = ShaderManager.GetShader("UI/MDefault");
                if (shader == null)
                {
                    return null;
                }
                _grayImgMat = new Material(shader);
                _grayImgMat.SetFloat("_Gray", 1.0f);
                _grayImgMat.SetFloat("_LightValue", 1.0f);
                _grayMatInstanceId = _grayImgMat.GetInstanceID();
            }
            return _grayImgMat;
        }
    }

    /// <summary>
    /// Same as GrayMaterial, but with _Gray 0.8 for a partial desaturation.
    /// </summary>
    private static Material HalfGrayMaterial
    {
        get
        {
            if (_halfGrayImgMat == null)
            {
                Shader shader = ShaderManager.GetShader("UI/MDefault");
                if (shader == null)
                {
                    return null;
                }
                _halfGrayImgMat = new Material(shader);
                _halfGrayImgMat.SetFloat("_Gray", 0.8f);
                _halfGrayImgMat.SetFloat("_LightValue", 1.0f);
                _halfGrayMatInstanceId = _halfGrayImgMat.GetInstanceID();
            }
            return _halfGrayImgMat;
        }
    }

    /// <summary>
    /// Same shader with _Gray 0 and _LightValue 1.3, which keeps colour and brightens the image.
    /// </summary>
    private static Material LightMaterial
    {
        get
        {
            if (_lightImgMat == null)
            {
                Shader shader = ShaderManager.GetShader("UI/MDefault");
                if (shader == null)
                {
                    return null;
                }
                _lightImgMat = new Material(shader);
                _lightImgMat.SetFloat("_LightValue", 1.3f);
                _lightImgMat.SetFloat("_Gray", 0.0f);
                _lightMatInstanceId = _lightImgMat.GetInstanceID();
            }
            return _lightImgMat;
        }
    }

    [SerializeField]
    [Set("EffectType")]
    private EImgEffect curEffectType = EImgEffect.Normal;

    /// <summary>
    /// The setter calls setEffect directly, so unlike SetEffect it reapplies the effect even when
    /// the value equals the current type, which picks up graphics added since the last change.
    /// </summary>
    public EImgEffect EffectType
    {
        set
        {
            setEffect(value);
        }
        get
        {
            return curEffectType;
        }
    }

    private void changeToGray()
    {
        // The type is recorded before the material check, so if the shader is missing EffectType
        // still reports Gray although no graphic changed.
        curEffectType = EImgEffect.Gray;
        if (GrayMaterial == null)
        {
            return;
        }

        // Passing true includes inactive children, so hidden graphics already carry the effect
        // when they are shown.
        Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            // The instance-id check skips graphics that already use the shared gray material,
            // which avoids redundant material assignments.
            if (graphics[i].material.GetInstanceID() != _grayMatInstanceId)
            {
                graphics[i].material = GrayMaterial;
            }
        }
    }

    private void changeToHalfGray()
    {
        curEffectType = EImgEffect.HalfGray;
        if (HalfGrayMaterial == null)
        {
            return;
        }
        Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            if (graphics[i].material.GetInstanceID() != _halfGrayMatInstanceId)
            {
                graphics[i].material = HalfGrayMaterial;
            }
        }
    }

    private void changeToLight()
    {
        curEffectType = EImgEffect.Light;
        if (LightMaterial == null)
        {
            return;
        }

        Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            if (graphics[i].material.GetInstanceID() != _lightMatInstanceId)
            {
                graphics[i].material = LightMaterial;
            }
        }
    }

    private void changeToNormal()
    {
        curEffectType = EImgEffect.Normal;
        Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            // Setting null makes each Graphic fall back to its default material, which removes any
            // effect; this happens whatever material the graphic had before.
            graphics[i].material = null;
        }
    }

    /// <summary>
    /// Only the four listed values act; any other enum value leaves both the graphics and
    /// curEffectType unchanged.
    /// </summary>
    private void setEffect(EImgEffect effect)
    {
        if (effect == EImgEffect.Normal)
        {
            changeToNormal();
        }
        else if (effect == EImgEffect.Gray)
        {
            changeToGray();
        }
        else if (effect == EImgEffect.Light)
        {
            changeToLight();
        }
        else if (effect == EImgEffect.HalfGray)
        {
            changeToHalfGray();
        }
    }

    public void SetEffect(EImgEffect effect)
    {
        // The early return avoids walking the hierarchy again when the type is unchanged. As a
        // result, children added since the last call keep their old material until the type
        // actually changes.
        if (curEffectType == effect)
        {
            return;
        }
        setEffect(effect);
    }

    public void SetEffect(int effect)
    {
        // Enum.IsDefined checks the raw int, so any number without an EImgEffect member resets the
        // graphics to Normal instead of casting to an undefined value.
        if (!Enum.IsDefined(typeof(EImgEffect), effect))
        {
            SetEffect(EImgEffect.Normal);
        }
        else
        {
            SetEffect((EImgEffect)effect);
        }
    }
}
