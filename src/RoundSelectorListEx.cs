/*
 * Carousel of cards cloned from template and laid out along one axis by a float, current, which is
 * the index of the focused card. Dragging moves current, and the end of a drag tweens it with
 * DOTween to the nearest valid index. A click tweens toward the clicked card, and BringUp jumps or
 * tweens to a named card. Refresh turns each card's distance from current into a position through
 * positionCurve, a scale through scaleCurve, and a sibling order that draws nearer cards on top;
 * loop mode wraps these distances around the card count. LoadData must run before any input: it
 * fills cards from a pool, calls onCellValid for each card, and fires onFocusCell when the rounded
 * position reaches a new card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class RoundSelectorListEx : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    [SerializeField]
    private GameObject template;

    [SerializeField]
    private Mode touchMode;

    public enum Mode
    {
        Horizontal = 0,
        Vertical = 1,
    }

    [SerializeField]
    private bool isLoop = false;

    [SerializeField]
    private AnimationCurve positionCurve;

    [SerializeField]
    private AnimationCurve scaleCurve;

    /// <summary>
    /// The number of offsets by which Init shifts the layout center from the origin; it is also
    /// added into centerCardIdx.
    /// </summary>
    [SerializeField]
    private int centerOffestIdx;

    /// <summary>
    /// Integer n means card n is centered, and fractions mean the list is between two cards.
    /// </summary>
    [SerializeField]
    public float current = 0f;

    /// <summary>
    /// Distance between neighbouring card centers; Init recalculates it from the template and
    /// parent sizes.
    /// </summary>
    private float offset = 300f;

    /// <summary>
    /// Pixels of drag multiply by this value to give card steps; for example, 100 px at 0.01 moves
    /// one card.
    /// </summary>
    [SerializeField]
    private float speed = 0.01f;

    /// <summary>
    /// Smallest scale factor: the factor is scale + (1 - scale)(1 - scaleCurve(|d|)). For example,
    /// scale 0.5 and a curve value of 0.4 give 0.8.
    /// </summary>
    [SerializeField]
    private float scale = 0.5f;

    [SerializeField]
    public int showCardCount = 3;

    [SerializeField]
    private bool clickBringup = true;

    private Vector2 center = Vector2.zero;

    private bool isDraging = false;
    private List<GameObject> cards;
    private List<GameObject> disabled;

    /// <summary>
    /// Index of the card last reported as focused. The value -1 means none, so the first matching
    /// Refresh reports a focus.
    /// </summary>
    private int curTop = -1;

    [SerializeField]
    private bool reverseOrder = true;

    [SerializeField]
    private float animationTime = 0.2f;

    public Action<GameObject> onFocusCell;

    public Action<int, GameObject> onCellValid;


    /// <summary>
    /// Sibling indices already handed out during the current loop-mode Refresh pass.
    /// </summary>
    private List<int> sortArray;

    private void Awake()
    {
        Init();
    }

    bool bInited = false;
    /// <summary>
    /// True while a multi-step click tween or an animated BringUp runs. It blocks dragging, and in
    /// loop mode it holds back onFocusCell until the tween completes.
    /// </summary>
    bool isBringup = false;
    /// <summary>
    /// floor(showCardCount / 2), so 5 gives 2. This is the largest step a click can move.
    /// </summary>
    int halfRenderCount;
    
    // 当前选中索引
    int centerCardIdx;
    // 卡片间隔
    float space;

    /// <summary>
    /// Does nothing without a template and runs only once. It sizes offset so that showCardCount
    /// cards fill the parent. For example, with parent width 1000, card width 200 and 3 cards,
    /// space = (1000 - 600) / 2 = 200 and offset = 400. With one card or fewer, offset is the card
    /// size and space stays 0.
    /// </summary>
    private void Init()
    {
        if (template == null)
        {
            return;
        }
        if (bInited)
        {
            return;
        }
        bInited = true;
        cards = new List<GameObject>();
        disabled = new List<GameObject>();
        sortArray = new List<int>();
        RectTransform parent = template.transform.parent.GetComponent<RectTransform>();
        halfRenderCount = Mathf.FloorToInt(showCardCount / 2.0f);
        center = Vector2.zero;
        if (showCardCount <= 1)
        {
            if (touchMode == Mode.Horizontal)
            {
                center.y = 0;
                offset = template.GetComponent<RectTransform>().sizeDelta.x;
            }
            else
            {
                offset = template.GetComponent<RectTransform>().sizeDelta.y;
            }
        }
        else
        {
            var divideSpace = showCardCount - 1;
            if (touchMode == Mode.Horizontal)
            {

                float width = template.GetComponent<RectTransform>().sizeDelta.x;

                space = (parent.sizeDelta.x - (width * showCardCount)) / divideSpace;
                offset = width + space;

                center.x = offset * centerOffestIdx;
            }
            else
            {
                float height = template.GetComponent<RectTransform>().sizeDelta.y;
                space = (parent.sizeDelta.y - (height * showCardCount)) / divideSpace;
                offset = height + space;

                center.y = offset * centerOffestIdx;
            }
        }
        // The template is hidden; every card is a clone of it.
        template.SetActive(false);
    }

    private GameObject Spawn()
    {
        if (template == null)
        {
            return null;
        }
        // Clones share the template's parent, scale and rotation, so all card positions are in the
        // same parent space.
        GameObject go = GameObject.Instantiate(template);
        go.transform.SetParent(template.transform.parent);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = template.transform.localScale;
        go.transform.localRotation = template.transform.localRotation;
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Sends every current card to the disabled pool, spawns only the shortfall up to len, then
    /// moves the first len pooled cards into cards in order. It resets current and curTop, so the
    /// list starts at card 0 and refocuses.
    /// </summary>
    public void LoadData(int len)
    {
        if (!bInited)
        {
            Init();
        }
        isBringup = false;
        current = 0;
        curTop = -1;
        foreach (var go in cards)
        {
            go.gameObject.SetActive(false);
            disabled.Add(go);
        }
        cards.Clear();
        int i = 0;
        if (len - disabled.Count > 0)
        {
            // 创建
            i = disabled.Count;
            for (; i < len; ++i)
            {
                GameObject go = Spawn();
                disabled.Add(go);
            }
        }
        i = 0;
        for (; i < len; ++i)
        {
            GameObject getgo = disabled[0];
            // The name is the index as a string; OnPointerClick parses it and BringUp matches
            // against it.
            getgo.name = i.ToString();
            disabled.RemoveAt(0);
            getgo.SetActive(true);
            cards.Add(getgo);
            if (onCellValid != null)
            {
                onCellValid(i, getgo);
            }
        }
        // [1 2 3] 4
        // [1 2] 3 4 [5]
        int halfIdx = cards.Count / 2;
        if ((cards.Count % 2) == 0)
        {
            halfIdx = halfIdx - 1;
        }
        centerCardIdx = Mathf.Clamp(centerOffestIdx + halfIdx, 0, showCardCount - 1);
        Refresh();
    }

    [XLua.BlackList]
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (cards.Count == 0 || isBringup)
        {
            return;
        }
        isDraging = true;
    }

    [XLua.BlackList]
    public void OnDrag(PointerEventData eventData)
    {
        if (cards.Count == 0 || isBringup)
        {
            return;
        }
        float delta = 0;
        if (touchMode == Mode.Horizontal)
        {
            delta = eventData.delta.x * speed;
        }
        else if (touchMode == Mode.Vertical)
        {
            delta = eventData.delta.y * speed;
        }
        // current decreases by delta, so with reverseOrder true a rightward drag of 50 px at speed
        // 0.01 increases current by 0.5.
        delta = reverseOrder ? -delta : delta;
        current -= delta;
        Refresh();
    }

    [XLua.BlackList]
    public void OnEndDrag(PointerEventData eventData)
    {
        if (cards.Count == 0 || isBringup)
        {
            return;
        }
        // Snaps to the nearest index clamped to 0..Count-1, in loop mode too. isDraging stays true
        // until the tween finishes, which makes clicks wait.
        float to = Mathf.Round(current);
        to = Mathf.Clamp(to, 0, cards.Count - 1);
        DG.Tweening.DOTween.To(delegate (float x)
        {
            current = x;
        }, current, to, animationTime).OnUpdate(Refresh).OnComplete(delegate
        {
            isDraging = false;
        });
    }

    /// <summary>
    /// If enter lies under a card, it is replaced by that card's root; otherwise it is left as is,
    /// and the Contains check in OnPointerClick then rejects it.
    /// </summary>
    protected virtual void CheckOnPointerClickEnter(ref RectTransform enter)
    {
        RectTransform itemTran = null;
        for (int i = 0; i < cards.Count; ++i)
        {
            itemTran = cards[i].transform as RectTransform;
            if (enter != null)
            {
                if (enter.IsChildOf(itemTran) || enter == itemTran)
                {
                    enter = itemTran;
                    break;
                }
            }
        }
    }

    [XLua.BlackList]
    public void OnPointerClick(PointerEventData data)
    {
        if (isDraging)
        {
            return;
        }
        RectTransform enter = null;
        if (data.rawPointerPress != null)
        {
            enter = data.rawPointerPress.transform as RectTransform;
            CheckOnPointerClickEnter(ref enter);
        }
        if (enter == null || !cards.Contains(enter.gameObject))
        {
            return;
        }

        // 1 2 3
        // 4 以 4为中心 -> 顺位偏移
        if (clickBringup)
        {
            int touchIdx = int.Parse(enter.transform.name);
            // 3展开
            int moveStep = 0;
            // When the center slot sits at either end of the visible range, the step is always 1.
            // Otherwise the step is estimated from the card's distance to the anchor origin. For
            // example, with width 200, space 50 and x 400: floor((400 - 100) / 150) = 2. Clicking
            // the focused card does nothing.
            if (centerCardIdx == 0 || centerCardIdx == showCardCount - 1)
            {
                moveStep = 1;
            }
            else
            {
                if (touchIdx == curTop)
                {
                    return;
                }
                if (touchMode == Mode.Horizontal)
                {
                    moveStep = Mathf.FloorToInt((Mathf.Abs(enter.anchoredPosition.x) - (enter.sizeDelta.x / 2))/ (enter.sizeDelta.x / 2 + space));
                }
                else
                {
                    moveStep = Mathf.FloorToInt((Mathf.Abs(enter.anchoredPosition.y) - (enter.sizeDelta.y / 2)) / (enter.sizeDelta.y / 2 + space));
                }
            }

            int clampStep = Mathf.Clamp(moveStep, 0, halfRenderCount);
            float tweenEndValue = 0;
            if (touchMode == Mode.Horizontal)
            {
                clampStep = reverseOrder ? -clampStep : clampStep;
                // Cards at or before the center move current down, and cards past it move current
                // up; reverseOrder has already negated the step.
                tweenEndValue = center.x >= enter.anchoredPosition.x ? current - clampStep : current + clampStep;
                // 当下移的时候出现下溢
                if (tweenEndValue < 0)
                {
                    current = cards.Count;
                    tweenEndValue = center.x >= enter.anchoredPosition.x ? current - clampStep : current + clampStep;
                }
                else if (tweenEndValue > cards.Count)
                {
                    current = 0;
                    tweenEndValue = center.x >= enter.anchoredPosition.x ? current - clampStep : current + clampStep;
                }
            }
            else
            {
                clampStep = reverseOrder ? -clampStep : clampStep;
                tweenEndValue = center.y >= enter.anchoredPosition.y ? current - clampStep : current + clampStep;
                // 当下移的时候出现下溢
                if (tweenEndValue < 0)
                {
                    current = cards.Count;
                    tweenEndValue = center.y >= enter.anchoredPosition.y ? current - clampStep : current + clampStep;
                }
                else if (tweenEndValue > cards.Count)
                {
                    current = 0;
                    tweenEndValue = center.y >= enter.anchoredPosition.y ? current - clampStep : current + clampStep;
                }
            }
        

            // Only steps larger than one card count as a bring-up. onFocusCell is then deferred to
            // completion with cards[curTop], and drags are blocked meanwhile.
            isBringup = (Mathf.Abs(clampStep) > 1);

            isDraging = true;
            DG.Tweening.DOTween.To(delegate (float x) {
                current = x;
            }, current, tweenEndValue, animationTime).OnUpdate(Refresh).OnComplete(delegate
            {
                if (isBringup)
                {
                    if (onFocusCell != null)
                    {
                        onFocusCell(cards[curTop]);
                    }
                }
                isBringup = false;
                isDraging = false;
            });
        }
    }

    /// <summary>
    /// Non-loop mode clamps current, then places each card by its signed distance i - current.
    /// Focus fires only when current equals an index exactly, for example after a snap tween ends.
    /// The sibling index is Count minus the rounded distance, so nearer cards are drawn later, on
    /// top.
    /// </summary>
    private void Refresh()
    {
        if (cards == null || cards.Count <= 0)
        {
            return;
        }
        if (!isLoop)
        {
            current = Mathf.Clamp(current, 0, cards.Count - 1);

            for (int i = 0; i < cards.Count; ++i)
            {
                RectTransform go = cards[i].GetComponent<RectTransform>();
                go.gameObject.SetActive(true);
                if (i == current && i != curTop)
                {
                    curTop = i;
                    if (onFocusCell != null)
                    {
                        onFocusCell(cards[i]);
                    }
                }

                int order = Mathf.RoundToInt(Mathf.Abs(i - current));
                go.transform.SetSiblingIndex(cards.Count - order);
                if (touchMode == Mode.Horizontal)
                {
                    // For example, with current 1.5 and i = 2, the distance is 0.5, so the card
                    // sits at center + offset * positionCurve(0.5), or on the mirrored side when
                    // reverseOrder is set.
                    go.anchoredPosition = center + new Vector2(offset * GetPosValue(reverseOrder ? current - i : i - current), 0);
                }
                else if (touchMode == Mode.Vertical)
                {
                    go.anchoredPosition = center + new Vector2(0, offset * GetPosValue(reverseOrder ? current - i : i - current));
                }
                go.transform.localScale = template.transform.localScale * (scale + (1 - scale) * GetScaleValue(i - current));
            }
        }
        else
        {
            int maxCnt = cards.Count;

            // Loop mode wraps current by the count into [-0.5, count - 0.5), so it always rounds to
            // a card's index.
            if (current >= maxCnt - 0.5f)
            {
                // Wrapping by the count moves current to the equivalent position; for example,
                // with 4 cards, 3.6 becomes -0.4.
                current -= maxCnt;
            }
            else if (current < -0.5f)
            {
                current += maxCnt;
            }
            // Step scales slot distances by 1 / centerCardIdx; for example, centerCardIdx 2 gives
            // 0.5, so a card two slots away is evaluated at 1 on positionCurve.
            float Step = 1f;
            if (centerCardIdx > 0)
            {
                Step = 1f / centerCardIdx;
            }
           

            sortArray.Clear();
            // 核心卡片下标
            int topIndex = Mathf.RoundToInt(current);
            for (int i = 0; i < maxCnt; ++i)
            {
                if (i == topIndex && i != curTop)
                {
                    curTop = i;
                    // Focus changes are still recorded in curTop during a bring-up, but the
                    // callback waits for the tween to complete.
                    if (!isBringup)
                    {
                        if (onFocusCell != null)
                        {
                            onFocusCell(cards[i]);
                        }
                    }
                }

                // bValue is the card's slot, wrapped into (-1, maxCnt - 1). For example, with 5
                // cards, centerCardIdx 2 and current 0, card 0 gets 2, the center slot, and card 4
                // gets 6 - 5 = 1, one slot before the center.
                float bValue = (centerCardIdx + i) - current;

                // 边界两边
                if (bValue <= -1)
                {
                    bValue += maxCnt;
                }
                else if (bValue >= (maxCnt - 1))
                {
                    bValue -= maxCnt;
                }
                

                RectTransform tf = cards[i].GetComponent<RectTransform>();
                // Cards closer to the center slot get higher sibling indices. An index already
                // used in this pass is lowered by one, which splits ties between cards at equal
                // distances on both sides.
                int orderValue = maxCnt - Mathf.RoundToInt(Mathf.Abs(bValue - centerCardIdx));
                if (sortArray.Contains(orderValue))
                {
                    // 修正列表顺序
                    orderValue--;
                }
                sortArray.Add(orderValue);
                tf.SetSiblingIndex(orderValue);


                float posBValue = (bValue - centerCardIdx) * Step;
                posBValue = reverseOrder ? -posBValue : posBValue;
                if (touchMode == Mode.Horizontal)
                {
                    tf.anchoredPosition = center + new Vector2(offset * GetPosValue(posBValue), 0);
                }
                else if (touchMode == Mode.Vertical)
                {
                    tf.anchoredPosition = center + new Vector2(0, offset * GetPosValue(posBValue));
                }

                tf.transform.localScale = template.transform.localScale * (scale + (1 - scale) * GetScaleValue(bValue - centerCardIdx));
            }
        }
    }

    /// <summary>
    /// Beyond ±1 the value passes through linearly; inside that range, positionCurve is evaluated
    /// on the magnitude and the sign is kept. For example, -0.5 gives -positionCurve(0.5).
    /// </summary>
    private float GetPosValue(float sliderValue)
    {
        if (sliderValue > 1 || sliderValue < -1)
        {
            return sliderValue;
        }
        return positionCurve.Evaluate(Mathf.Abs(sliderValue)) * Mathf.Sign(sliderValue);
    }

    private float GetScaleValue(float sliderValue)
    {
        // Equals 1 where scaleCurve is 0, which gives the full template scale in Refresh.
        return 1 - scaleCurve.Evaluate(Mathf.Abs(sliderValue));
    }

    /// <summary>
    /// Looks at the card at the rounded current and reports whether check lies under it.
    /// </summary>
    public bool IsOnTop(GameObject check)
    {
        if (cards.Count <= 0)
            return false;
        int value = Mathf.RoundToInt(current);
        Transform checkTransform = cards[value].transform;
        return check == checkTransform || check.transform.IsChildOf(checkTransform);
    }

    /// <summary>
    /// The animated path tweens to the first card with a matching name, then fires onFocusCell;
    /// with no match it does nothing. The direct path sets current to the last matching index,
    /// refreshes, and always fires onFocusCell for the card at (int)current, even when no name
    /// matched.
    /// </summary>
    public void BringUp(string name, bool bAnimation = false)
    {
        if (bAnimation)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (name == cards[i].name)
                {
                    isBringup = true;
                    DG.Tweening.DOTween.To(delegate (float x) {
                        current = x;
                    }, current, i, animationTime).OnUpdate(Refresh).OnComplete(delegate
                    {
                        //在动画播放完之后，自动触发onFocusCell方法，传入bringup后的卡牌
                        if (onFocusCell != null)
                        {
                            onFocusCell(cards[i]);
                        }
                        isBringup = false;
                    });
                    return;
                }
            }
        }
        else
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (name == cards[i].name)
                {
                    current = i;
                }
            }
            Refresh();
            if (onFocusCell != null)
            {
                onFocusCell(cards[(int)current]);
            }
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Destroys the active cards and drops both callbacks, so no focus or fill events fire after
    /// destruction.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < cards.Count; ++i)
        {
            GameObject.Destroy(cards[i]);
        }
        cards.Clear();
        current = 0;
        isDraging = false;
        onFocusCell = null;
        onCellValid = null;
    }

    private void OnDestroy()
    {
        Clear();
    }
}
