/*
 * Drives an update screen made of a state line with an optional progress bar and a modal tip
 * window with OK and Cancel buttons. The static entry points forward to the instance stored in
 * Awake, so Awake must run before any of them is called. Display strings come from the
 * "UpdateLocalize" text resource, parsed once into key=value pairs and looked up by step or result
 * number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Update : MonoBehaviour
{
    [Header("Tip window")]
    [SerializeField] private GameObject root_tip;
    [SerializeField] private Button btn_ok;
    [SerializeField] private Button btn_cancel;
    [SerializeField] private Text txt_ok;
    [SerializeField] private Text txt_cancel;
    [SerializeField] private Text txt_content;
    [SerializeField] private Slider progress;
    [SerializeField] private Text txt_state;

    /// <summary>
    /// Pending tip-window callbacks, cleared on either click so at most one of them runs, and only
    /// once.
    /// </summary>
    private Action m_CallbackOk = null;
    private Action m_CallbackCancel = null;

    [SerializeField] private GameObject slider;

    //本地化多语言
    Dictionary<string, string> localize = null;

    private static UI_Update ins = null;
    private void Awake()
    {
        if (UI_Update.ins != null)
        {
            // Only the older component is destroyed, not its GameObject.
            GameObject.Destroy(UI_Update.ins);
        }
        UI_Update.ins = this;
        slider?.SetActive(false);

        btn_ok.onClick.AddListener(OnClickOkBtn);
        btn_cancel.onClick.AddListener(OnClickCancelBtn);

        txt_content.text = "";
        root_tip.SetActive(false);

        progress.gameObject.SetActive(false);
        txt_state.text = "";

        localize = new Dictionary<string, string>();
        string[] strs = Resources.Load<TextAsset>("UpdateLocalize").text.Split('\n');
        foreach (string str in strs)
        {
            // Lines with no '=' or with more than one '=' are skipped, and the first line for a
            // key wins over later duplicates.
            string[] kv = str.Split('=');
            if (kv.Length == 2 && !localize.ContainsKey(kv[0]))
            {
                localize.Add(kv[0], kv[1]);
            }
        }
    }

    /// <summary>
    /// The bar appears only on the first state update while the slider is hidden, and the progress
    /// bar is shown only if that first step is downloading.
    /// </summary>
    private void ShowSlider(EUpdateStep step)
    {
        //第一次更新状态，会调用这个方法，从空状态转换至有值状态，进度条才会显示
        if (slider != null && !slider.activeSelf)
        {
            slider.SetActive(true);
            if (step == EUpdateStep.Downlading)
            {
                progress.value = 0f;
                progress.gameObject.SetActive(true);
            }
            else
            {
                progress.gameObject.SetActive(false);
            }
        }
    }

    public static void SetUpdateStateText(EUpdateStep step)
    {
        // Max means updating is over, so the state line is hidden and emptied.
        if (step == EUpdateStep.Max)
        {
            UI_Update.ins.slider?.SetActive(false);
            UI_Update.ins.txt_state.text = "";
            return;
        }
        // Width is set before the text so the label keeps a fixed size while the numbers change.
        UI_Update.ins.UpdateStateSize(step);
        UI_Update.ins.InternalSetUpdateStateText(step, -1f);
    }

    private void UpdateStateSize(EUpdateStep step)
    {
        //预设 长宽序列化还是有问题，手动获取长度
        string str = String.Empty;
        // The key is built from the enum's number, so step 2 reads "updatestate_2".
        localize.TryGetValue(string.Format("updatestate_{0}", (int)step), out str);

        if (step == EUpdateStep.Downlading ||
            step == EUpdateStep.Installing)
        {
            //为什么用到两步而不是一步？int转string无法指定小数位数，用的话需要用float
            if (step == EUpdateStep.Installing)
            {
                // Placeholders are filled with the widest expected values, for example "100.00"
                // and 1000, to measure the largest text.
                str = string.Format(str, "100.00");
            }
            else
            {
                str = string.Format(str, "100.00", 1000);   //预设用最大长度
            }
        }

        float w = Util.CalculateTextSize(txt_state, str);
        // Only the width is replaced and the current height is kept.
        txt_state.GetRectTransform().sizeDelta = new Vector2(w, txt_state.GetRectTransform().sizeDelta.y);
    }

    public static void SetUpdateStateText(EUpdateStep step, float curSize, float totalSize)
    {   
        // A total of zero or less is ignored, and clamping keeps the ratio between 0 and 1, so 150
        // of 100 shows as 1.
        if(totalSize>0)
        {
            curSize = Mathf.Clamp(curSize, 0, totalSize);
            UI_Update.ins.InternalSetUpdateStateText(step, curSize / totalSize);
        }      
    }

    public static void SetUpdateStateText(EUpdateStep step, float percent)
    {
        UI_Update.ins.InternalSetUpdateStateText(step, percent);
    }

    private void InternalSetUpdateStateText(EUpdateStep step, float percent)
    {
        string str = String.Empty;

        ShowSlider(step);
        localize.TryGetValue(string.Format("updatestate_{0}", (int)step), out str);
        progress.value = percent;

        // A negative percent marks a text-only step, while 0.4567 is shown as "45.67".
        if (percent >= 0)
            txt_state.text = string.Format(str, string.Format("{0:N2}", percent * 100f)); //每个step显示的东西不一样,UI配置
        else
            txt_state.text = str;
    }

    public static void ShowFailureWindow(EUpdateResult result, Action cb_ok = null, Action cb_cancel = null)
    {
        UI_Update.ins.InternalShowFailureWindow(result, cb_ok, cb_cancel);
    }

    private void InternalShowFailureWindow(EUpdateResult result, Action cb_ok = null, Action cb_cancel = null)
    {
        switch (result)
        {
            case EUpdateResult.bind_server_failure:
                txt_content.text = "";
                break;
            case EUpdateResult.disk_not_enough:
                txt_content.text = "";
                break;
        }

        m_CallbackOk = cb_ok;
        m_CallbackCancel = cb_cancel;

        // Each button is shown only when a callback was supplied for it.
        btn_ok.gameObject.SetActive(m_CallbackOk != null);
        btn_cancel.gameObject.SetActive(m_CallbackCancel != null);

        int enum_value = (int)result;
        string strkey = string.Format("error_{0}", enum_value);
        string strkeyok = string.Format("txt_ok_{0}", enum_value);
        string strkeycancel = string.Format("txt_cancel_{0}", enum_value);
        // The indexer throws if any of the error_N, txt_ok_N or txt_cancel_N keys is missing for
        // the result.
        txt_ok.text = localize[strkeyok];
        txt_cancel.text = localize[strkeycancel];

        if (result == EUpdateResult.upgrade_application)
        {
            txt_content.text = localize[strkey];
        }
        else
        {
            txt_content.text = localize[strkey];
        }

        root_tip.SetActive(true);
    }

    public static void Destroy()
    {
        if (UI_Update.ins != null)
        {
            // Destroying the GameObject triggers OnDestroy, which clears the static instance.
            GameObject.Destroy(UI_Update.ins.gameObject);
        }
    }

    private void OnDestroy()
    {
        btn_cancel.onClick.RemoveAllListeners();
        btn_ok.onClick.RemoveAllListeners();

        m_CallbackCancel = null;
        m_CallbackOk = null;

        this.txt_content = null;
        this.txt_state = null;
        this.progress = null;

        if (this.localize != null)
            this.localize.Clear();
        this.localize = null;
        // The instance is checked so that destroying an older, replaced instance leaves the newer
        // one registered.
        if (UI_Update.ins == this) UI_Update.ins = null;
    }

    private void OnClickOkBtn()
    {
        // Both callbacks are cleared and the window is hidden before invoking, so a callback that
        // opens a new failure window keeps its new callbacks and stays visible.
        m_CallbackCancel = null;
        Action cb = m_CallbackOk;
        m_CallbackOk = null;

        root_tip.SetActive(false);

        if (cb != null) cb();
    }

    private void OnClickCancelBtn()
    {
        m_CallbackOk = null;
        Action cb = m_CallbackCancel;
        m_CallbackCancel = null;

        root_tip.SetActive(false);

        if (cb != null) cb();
    }
}
