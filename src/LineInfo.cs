/*
 * A payline, whose rows give the row of its mark on each reel index. ShowLine creates the line_
 * plus id sprite on first use and reuses it after that, fades it from alpha 1 to 0 in a second,
 * calling OnEndLineAnimation on the receiver at the end, and for a won line animates each cell's
 * mark.
 */
using UnityEngine;

public class LineInfo
{
    public int id;
    public int[] rows;
    UISprite m_line;

    public void ShowLine(UISlotController controller, SpinResult.WonLineInfo wonLine, GameObject receiver)
    {
        if (m_line == null)
        {
            GameObject go = new GameObject("line_" + id);
            go.transform.parent = controller.m_lines_manager.transform;
            m_line = go.AddComponent<UISprite>();
            m_line.atlas = controller.InterfaceAtlas;
            m_line.spriteName = "line_" + id;
        }
        m_line.gameObject.SetActive(true);
        m_line.alpha = 1;
        TweenAlpha t = TweenAlpha.Begin(m_line.gameObject, 1f, 0);
        t.eventReceiver = receiver;
        t.callWhenFinished = "OnEndLineAnimation";

        if (wonLine != null)
        {
            for (int i = 0; i < rows.Length; i++)
                controller.barabans[i].GetSpritesResult()[rows[i]].Animate();
        }
    }
}
