/*
 * Serializable tint step holding a colour, delay, duration, gradient flag and hidden elapsed time.
 */
using UnityEngine;

[System.Serializable]
public class TintColorElement
{
    [HideInInspector]
    public float passTime; // 托管数据
    public Color color;
    public float delayTime;
    public float durationTime;
    public bool isGraident;
}
