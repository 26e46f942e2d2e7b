// Stand-in for Unity's Camera (orthographic projection onto the host's Screen), Canvas (root canvases
// laid out over the screen or in front of their camera), CanvasGroup and RectTransformUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Screen pixels from a world point; z is the distance along the camera's forward axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Always projects orthographically from orthographicSize, here and in
            // ScreenToWorldPoint; Unity's Camera defaults to perspective and then projects through
            // its field of view, so the results differ unless the real camera is orthographic.
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3((v.x / halfW + 1f) * 0.5f * Screen.width, (v.y / halfH + 1f) * 0.5f * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            Vector3 v = new Vector3((position.x / Screen.width * 2f - 1f) * halfW, (position.y / Screen.height * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * v;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        static readonly List<Canvas> s_canvases = new List<Canvas>();

        static Canvas() { Engine.onCanvasRebuild += ForceUpdateCanvases; }

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;

        public bool isRootCanvas { get { Transform p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas[] all = gameObject.GetComponentsInParent<Canvas>(true);
                return all.Length > 0 ? all[all.Length - 1] : this;
            }
        }

        void OnEnable() { s_canvases.Add(this); Layout(); }
        void OnDisable() { s_canvases.Remove(this); }

        /// <summary>Places a root canvas as Unity does: over the screen, or in front of its camera.</summary>
        internal void Layout()
        {
            if (!isRootCanvas || renderMode == RenderMode.WorldSpace) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            UI.CanvasScaler scaler = GetComponent<UI.CanvasScaler>();
            if (scaler != null && scaler.enabled) scaler.Handle();
            float s = scaleFactor;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            Camera cam = worldCamera;
            if (renderMode == RenderMode.ScreenSpaceCamera && cam != null)
            {
                // This scale and the fixed distance below assume an orthographic camera; Unity
                // sizes a canvas for a perspective camera from its field of view, at the distance
                // set by canvas.planeDistance, which this stub lacks.
                float unit = 2f * cam.orthographicSize * s / Screen.height;
                rt.localScale = new Vector3(unit, unit, unit);
                rt.rotation = cam.transform.rotation;
                rt.position = cam.transform.position + cam.transform.forward * 100f; // Unity's default plane distance
            }
            else
            {
                rt.localScale = new Vector3(s, s, s);
                rt.rotation = Quaternion.identity;
                rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
        }

        public static void ForceUpdateCanvases()
        {
            foreach (Canvas c in s_canvases.ToArray())
                if (c && c.isActiveAndEnabled) c.Layout();
            UI.Graphic.RebuildDirty();
        }
    }

    /// <summary>
    /// Holds only alpha; Unity's CanvasGroup also has interactable, blocksRaycasts and
    /// ignoreParentGroups, and blocksRaycasts takes part in UI raycasts.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>Where the ray through a screen point meets the rect's plane, in the rect's local space.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
            else { origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)); dir = cam.transform.forward; }
            Vector3 normal = rect.rotation * Vector3.forward;
            float denom = Vector3.Dot(normal, dir);
            worldPoint = Vector3.zero;
            if (Math.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(normal, rect.position - origin) / denom;
            worldPoint = origin + dir * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
            Rect r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }
}
