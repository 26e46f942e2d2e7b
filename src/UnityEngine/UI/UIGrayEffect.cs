/*
 * Greys out UI Image and Text components by swapping their material for an effect material and
 * makes them non-clickable while the component is enabled. Awake records each graphic's original
 * raycastTarget by instance ID. OnEnable forces one Update pass that collects the graphics, saves
 * their current materials and assigns the effect material, skipping transforms listed in Excepts.
 * OnDisable restores the saved materials and raycast flags, and OnDestroy passes the material to
 * ShaderManager.DisposeMaterial.
 */
using UnityEngine;
using System.Collections.Generic;
using XLua;

namespace UnityEngine.UI
{
    [LuaCallCSharp(GenFlag.No)]
    public class UIGrayEffect : MonoBehaviour
    {
        [SerializeField]
        public float GreyFactor = 1f;
        [SerializeField]
        public UnityEngine.Material Mat;
        [SerializeField]
        public bool IncludeChildren = true;
        [SerializeField]
        public UnityEngine.Transform[] Excepts;
        [SerializeField]
        public bool UpdateImmediately = true;
        /// <summary>
        /// Last value written to _GrayFactor; the property is set only when GreyFactor differs from
        /// it, so the default 1 is written on the first Update because it differs from 0.
        /// </summary>
        float oldFactor = 0f;
        List<Graphic> graphics = new List<Graphic>();
        /// <summary>
        /// The first recorded value per graphic is kept, so flags turned off by this component are
        /// never stored as originals.
        /// </summary>
        Dictionary<int, bool> raycastTargets = new Dictionary<int, bool>();
        Dictionary<Graphic, Material> oldMaterial = new Dictionary<Graphic, Material>();

        UnityEngine.Material material;
        void Awake()
		{
            List<MaskableGraphic> list = new List<MaskableGraphic>();
            list.AddRange(GetComponentsInChildren<Image>(true));
            list.AddRange(GetComponentsInChildren<Text>(true));
            foreach(var mg in list)
			{
                if(!raycastTargets.ContainsKey(mg.GetInstanceID()))
				{
                    raycastTargets.Add(mg.GetInstanceID(), mg.raycastTarget);
                }
			}
		}
		
        void CollectGraphics()
        {
            graphics.Clear();
            if (IncludeChildren)
            {
                graphics.AddRange(this.GetComponentsInChildren<Image>(true));
                graphics.AddRange(this.GetComponentsInChildren<Text>(true));
            }
            else
            {
                var image = this.GetComponent<Image>();
                if (image != null) graphics.Add(image);
                var text = this.GetComponent<Text>();
                if (text != null) graphics.Add(text);
            }
        }

        void OnDisable()
        {
            ResetMaterial();
            foreach(var graphic in graphics)
			{
                // Every collected graphic has an entry here, from Awake or from Update, so the
                // lookup finds a key.
                graphic.raycastTarget = raycastTargets[graphic.GetInstanceID()];
            }
        }

        void OnEnable()
        {
            // OnDisable stripped the effect material, so each enable must collect and reapply.
            UpdateImmediately = true;
            Update();
            foreach (var graphic in graphics)
            {
                // Runs after Update, so any graphic Update recorded for the first time had its
                // original clickable state captured.
                graphic.raycastTarget = false;
            }
        }

        void Update()
        {
            if(material == null)
			{
                if(Mat == null)
				{
                    material = ShaderManager.GetMaterial("FlowerCards/UiGrayEffect");
                }
                else
				{
                    material = ShaderManager.GetMaterial(Mat.shader.name);
                }
            }

            if (oldFactor != GreyFactor)
            {
                material.SetFloat("_GrayFactor", GreyFactor);
                oldFactor = GreyFactor;
            }


            if (UpdateImmediately)
            {
                // Restoring first ensures oldMaterial captures each graphic's own material rather
                // than the effect material from an earlier pass.
                ResetMaterial();
                CollectGraphics();
                foreach (var graphic in graphics)
                {
                    // A graphic added after Awake gets its clickable state recorded here.
                    if (!raycastTargets.ContainsKey(graphic.GetInstanceID()))
                        raycastTargets.Add(graphic.GetInstanceID(), graphic.raycastTarget);
                    bool canChange = true;
                    // Only an exact transform match is excluded; children of an excepted transform
                    // still get the material.
                    foreach (var except in Excepts)
                    {
                        if (graphic.transform == except)
                        {
                            canChange = false;
                            break;
                        }
                    }
                    if (canChange)
                    {
                        oldMaterial[graphic] = graphic.material;
                        graphic.material = material;
                    }
                }
                // Later frames only sync the factor until UpdateImmediately is set again.
                UpdateImmediately = false;
            }
        }

        void ResetMaterial()
        {
            foreach (var kv in oldMaterial)
            {
                kv.Key.material = kv.Value;
            }
            oldMaterial.Clear();
        }
        void OnDestroy()
		{
            // Unity's bool conversion also treats an already destroyed material as false.
            if(material)
			{
                ShaderManager.DisposeMaterial(material);
            }
            material = null;
        }
    }
}
