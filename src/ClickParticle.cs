/*
 * Plays a pooled particle effect wherever the left mouse button is released over a UI container.
 * Start finds the longest duration among the template's particle systems, picks up the canvas
 * camera and hides the template. Update spawns an effect on each release and retires any effect
 * that has been active for that duration. Effects move between an active and an inactive list, so
 * a copy of the template is instantiated only when no idle copy is available. FClickParticle wraps
 * one copy and records when it started.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClickParticle : MonoBehaviour
{
    [Tooltip("particle tempalte")]
    [SerializeField]
    private GameObject particle_template;
    private RectTransform container;
    private Camera camera;

    private List<FClickParticle> active = new List<FClickParticle>();
    private List<FClickParticle> inactive = new List<FClickParticle>();

    /// <summary>
    /// This is the longest main.duration among the template's systems; an effect is retired once it
    /// has been active this long. If the template has no systems it stays 0, and effects are then
    /// retired in the same Update that spawned them.
    /// </summary>
    private float m_fMaxRenderTime = 0;

    private int totalParticle;

    void Start()
    {
        if (particle_template == null)
        {
            Debug.LogError("missed tempalte");
            return;
        }
        //cache some information
        var particles = particle_template.GetComponentsInChildren<ParticleSystem>();//get all children particle component
        foreach (var particle in particles)
        {
            var main = particle.main;
            if (main.loop)
            {
                Debug.LogWarning("allparticle system should not loop in click particle");
            }
            if (main.duration > m_fMaxRenderTime)
            {
                m_fMaxRenderTime = main.duration;
            }
        }

        // The template's parent is the container: copies are parented to it, and click points are
        // converted into its local space.
        container = particle_template.transform.parent.GetComponent<RectTransform>();

        // The first parent canvas that has a worldCamera supplies the camera for the
        // screen-to-local conversion.
        var canvases = gameObject.GetComponentsInParent<Canvas>();
        if (canvases != null)
        {
            foreach (var c in canvases)
            {
                if (c.worldCamera != null)
                {
                    this.camera = c.worldCamera;
                    break;
                }
            }
        }

        if (camera == null)
        {
            Debug.LogError("Failed to find camera");
        }

        // The template is hidden so that only its copies render.
        particle_template.SetActive(false);
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))//鼠标
        {
            Vector2 pos = Input.mousePosition;
            PlayParticle(pos);
        }
        //check if particle is finish
        var now = Time.time;
        int count = active.Count;
        FClickParticle fParticle = null;
        // The loop runs backwards so that RemoveAt does not shift entries that are still to be
        // checked.
        for (int i = count - 1; i >= 0; i--)
        {
            fParticle = active[i];
            if (now - fParticle.startTime >= m_fMaxRenderTime)
            {
                fParticle.Disable();
                active.RemoveAt(i);
                inactive.Add(fParticle);
            }
        }
    }

    private void PlayParticle(Vector2 position)
    {
        if (camera == null || container == null)
        {
            Debug.LogError("camera or container is null");
            return;
        }
        //convert pos
        Vector2 localPoint = Vector2.zero;
        // A click that can't be mapped into the container's plane spawns nothing.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(container, position, camera, out localPoint))
        {
            FClickParticle fParticle = null;
            // The earliest retired effect is reused before a new one is made. totalParticle counts
            // only instantiations and numbers the copies' names.
            if (inactive.Count > 0)
            {
                fParticle = inactive[0];
                inactive.RemoveAt(0);
                fParticle.Enable(localPoint, Time.time);
                active.Add(fParticle);
            }
            else
            {
                ++totalParticle;
                // A new copy gets an identity local transform under the container; Enable then
                // places it through anchoredPosition.
                var go = UnityEngine.GameObject.Instantiate(particle_template, container.transform);
                go.name = string.Format("ps_{0}", totalParticle);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.Euler(Vector3.zero);
                fParticle = new FClickParticle(go);
                fParticle.Enable(localPoint, Time.time); active.Add(fParticle);
            }
        }
    }


    /// <summary>
    /// Wraps one spawned copy. The constructor hides it, Enable moves it to a container-local point
    /// and shows it, and Disable hides it again.
    /// </summary>
    public class FClickParticle
    {
        public FClickParticle(GameObject obj)
        {
            this.obj = obj;
            rectTransform = obj.GetComponent<RectTransform>();
            obj.SetActive(false);
            startTime = 0;
        }

        public void Enable(Vector2 pos, float start_time)
        {
            rectTransform.anchoredPosition = pos;
            obj.SetActive(true);
            // The start time is clamped so it is never negative.
            startTime = Mathf.Clamp(start_time, 0, float.MaxValue);
        }

        public void Disable()
        {
            obj.SetActive(false);
            startTime = 0;
        }

        public GameObject obj { get; private set; }
        public RectTransform rectTransform { get; private set; }
        public float startTime { get; private set; }
    }
}
