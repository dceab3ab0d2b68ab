/*
 * Shows pay lines on the slot in three ways: every active line up to a count, all won lines at
 * once, or won lines one at a time in a repeating cycle. The won-line list comes from the model's
 * latest spin result. It is emptied when a spin starts or when the line count or bet changes. Init
 * must supply the model and controller before any Show method runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILinesManager : MonoBehaviour {

    public Texture winLinesTex;

    List<SpinResult.WonLineInfo> won_lines = new List<SpinResult.WonLineInfo>();
    int current_animationLine;

    SlotModel m_slot;
    UISlotController m_slot_controller;

    void Awake()
    {
        UISlotController.OnSpinEvent += ResetAnimation;

        Player.onLinesCountUpdated += OnLinesCountChanged;
        Player.onPlayerBetChanged += OnBetChanged;
    }


    void OnLinesCountChanged(int lines_count)
    {
        ResetAnimation();
    }
    void OnBetChanged(float _old, float _new)
    {
        ResetAnimation();
    }

    public void Init(SlotModel model, UISlotController controller)
    {
        m_slot = model;
        m_slot_controller = controller;
    }
    internal void ResetAnimation()
    {
        // A fresh empty list makes the next AnimateNextWonLine do nothing, which ends any running
        // cycle.
        won_lines = new List<SpinResult.WonLineInfo>();
    }

    internal void ShowAllLines()
    {
        won_lines = m_slot.GetSpinResult().GetWonLines();
        foreach (var wonLine in won_lines)
        {
            m_slot.lines_info[wonLine.line_id].ShowLine(m_slot_controller, null, null);
        }
    }
    internal void ShowWonLines()
    {
        current_animationLine = 0;
        won_lines = m_slot.GetSpinResult().GetWonLines();
        AnimateNextWonLine();
    }
    internal void ShowCurrentLines(int lines)
    {
        // Line ids start at 1, so this shows lines_info[1] through lines_info[lines].
        for (int i = 1; i <= lines; i++)
            m_slot.lines_info[i].ShowLine(m_slot_controller, null, null);
    }

    private void AnimateNextWonLine()
    {
        if (won_lines.Count > 0)
        {
            // The index wraps to 0 after the last won line, so the won lines keep cycling until
            // the list is replaced.
            if (current_animationLine >= won_lines.Count)
                current_animationLine = 0;
            SoundManager.PlayFX("win_line");
            m_slot.lines_info[won_lines[current_animationLine].line_id].ShowLine(m_slot_controller, won_lines[current_animationLine], gameObject);
        }
    }
    /// <summary>
    /// Receives the finished tweener; moving to the next index and calling AnimateNextWonLine again
    /// continues the cycle.
    /// </summary>
    private void OnEndLineAnimation(UITweener sender)
    {
        current_animationLine++;
        AnimateNextWonLine();
    }

    void OnDestroy()
    {
        UISlotController.OnSpinEvent -= ResetAnimation;

        Player.onLinesCountUpdated -= OnLinesCountChanged;
        Player.onPlayerBetChanged -= OnBetChanged;
    }
}
