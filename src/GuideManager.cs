/*
 * Groups both guide controllers on one object and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UIGuideController))]
[RequireComponent(typeof(GameObjectGuideController))]
public class GuideManager : MonoBehaviour
{
}
