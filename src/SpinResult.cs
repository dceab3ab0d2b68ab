/*
 * Scores one spin from the columns that SlotModel drew. For each played line it takes the highest
 * pay ratio among the rules the line meets and wins bet times that ratio. CalculateWonResult adds
 * up these wins, multiplying lines with a wild by 5 or 10 at random, and CheckExtraMark counts
 * mark types over all columns.
 */
using System;
using System.Collections.Generic;

public class SpinResult
{
    public class WonLineInfo
    {
        public int line_id;
        public float win;
    }

    SlotModel m_slot;
    List<List<MarkInfo>> m_columns;
    float m_bet;
    int m_lines;

    // columns: each reel's marks, row 0 first
    public SpinResult(SlotModel slot, List<List<MarkInfo>> columns, float bet, int lines)
    {
        m_slot = slot;
        m_columns = columns;
        m_bet = bet;
        m_lines = lines;
    }

    public List<WonLineInfo> GetWonLines()
    {
        List<WonLineInfo> won_lines = new List<WonLineInfo>();
        for (int line_id = 1; line_id <= m_lines; line_id++)
        {
            int ratio = LineRatio(LineMarks(line_id));
            if (ratio > 0)
                won_lines.Add(new WonLineInfo { line_id = line_id, win = m_bet * ratio });
        }
        return won_lines;
    }

    List<MarkInfo> LineMarks(int line_id)
    {
        int[] rows = m_slot.lines_info[line_id].rows;
        List<MarkInfo> marks = new List<MarkInfo>();
        for (int i = 0; i < rows.Length; i++)
            marks.Add(m_columns[i][rows[i]]);
        return marks;
    }

    // The best ratio of the rules that the line meets, 0 for none.
    int LineRatio(List<MarkInfo> marks)
    {
        int best = 0;
        // Exact mark: every cell that is not a wild is this mark, so cherry, wild, cherry pays 5.
        // A line of three wilds meets every rule and pays the top ratio, 100.
        foreach (MarkInfo mark in m_slot.marks_info.Values)
            if (mark.markType == EExtraMarkType.mark && Meets(marks, (m, i) => m.id == mark.id))
                best = Math.Max(best, mark.pay);
        // Arranged colors: bar_red, bar_white, bar_blue meet the bar group's rule and pay
        // arrangedcolor[1], 30.
        foreach (EExtraMarkGroup group in Enum.GetValues(typeof(EExtraMarkGroup)))
            if (Meets(marks, (m, i) => m.group == group && m.color == i + 1))
                best = Math.Max(best, m_slot.arrangedcolor[(int)group]);
        if (Meets(marks, (m, i) => m.group == EExtraMarkGroup.seven))
            best = Math.Max(best, m_slot.anyseven);
        if (Meets(marks, (m, i) => m.group == EExtraMarkGroup.bar))
            best = Math.Max(best, m_slot.anybar);
        int[] anycolor = { m_slot.anycolor1, m_slot.anycolor2, m_slot.anycolor3 };
        // Same color over any groups: cherry, bar_red, seven_red are all color 1 and pay 3. Rules
        // overlap and the best counts, so three cherries pay 5, not 3.
        for (int color = 1; color <= anycolor.Length; color++)
            if (Meets(marks, (m, i) => m.color == color))
                best = Math.Max(best, anycolor[color - 1]);
        return best;
    }

    // A wild meets any rule; a bonus or a scatter meets none.
    static bool Meets(List<MarkInfo> marks, Func<MarkInfo, int, bool> rule)
    {
        for (int i = 0; i < marks.Count; i++)
            if (marks[i].markType != EExtraMarkType.wild && (marks[i].markType != EExtraMarkType.mark || !rule(marks[i], i)))
                return false;
        return true;
    }

    public float CalculateWonResult(ref float delay)
    {
        float sum = 0;
        float wild_sum = 0;
        foreach (WonLineInfo line in GetWonLines())
        {
            // One wild anywhere on a line sends that line's whole win to the multiplied sum.
            if (LineMarks(line.line_id).Exists(m => m.markType == EExtraMarkType.wild))
                wild_sum += line.win;
            else
                sum += line.win;
        }
        if (wild_sum > 0)
        {
            // Range gives 1 or 2: 1 multiplies by 5, 2 by 10, so wild lines winning 5 and 20
            // together bring 125 or 250.
            int rnd = UnityEngine.Random.Range(1, 3);
            foreach (UIBarabanSprite sprite in UISlotController.instance.GetSpritesByType(EExtraMarkType.wild))
                sprite.AnimateExtra(EExtraMarkType.wild, rnd);
            sum += wild_sum * (rnd == 1 ? 5 : 10);
            // delay is left as the caller passed it unless a wild line won.
            delay = 2;
        }
        return sum;
    }

    // How many of each mark type stand on the screen.
    public Dictionary<EExtraMarkType, int> CheckExtraMark()
    {
        Dictionary<EExtraMarkType, int> result = new Dictionary<EExtraMarkType, int>();
        foreach (List<MarkInfo> column in m_columns)
            foreach (MarkInfo mark in column)
            {
                int count;
                // A type not counted yet reads 0; types absent from the columns get no key.
                result.TryGetValue(mark.markType, out count);
                result[mark.markType] = count + 1;
            }
        return result;
    }
}
