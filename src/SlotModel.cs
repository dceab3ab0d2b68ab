/*
 * Holds the slot's rules and draws its reels. The constructor registers twelve marks, five
 * paylines and three reels, then sets the base chances of the wild, bonus and scatter marks.
 * RandomMark draws an ordinary mark that each extra type may replace by its percent chance.
 * GenerateBarabans fills the controller's reels with such marks, and Spin draws a column for each
 * reel, hands it to the reel and keeps the SpinResult that GetSpinResult returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReplaceInfo
{
    // percent that a cell becomes this extra mark
    public int chance;
}

public class SlotModel
{
    public Dictionary<int, MarkInfo> marks_info = new Dictionary<int, MarkInfo>();
    public Dictionary<int, LineInfo> lines_info = new Dictionary<int, LineInfo>();
    public List<BarabanInfo> barabans_info = new List<BarabanInfo>();

    /// <summary>
    /// Pay ratios read by SpinResult: anycolorN pays when a line is all color N across groups,
    /// anybar and anyseven when it is all bars or all sevens in any colors.
    /// </summary>
    public int anycolor1 = 3;
    public int anycolor2 = 2;
    public int anycolor3 = 1;
    public int anybar = 10;
    public int anyseven = 30;
    /// <summary>
    /// Indexed by group (fruit 0, bar 1, seven 2); pays when that group shows colors 1, 2, 3 in
    /// reel order.
    /// </summary>
    public int[] arrangedcolor = { 10, 30, 50 };
    public int scatterbonus = 5;
    public int feedback = 2;
    public int bigwin = 10;
    public int megawin = 25;

    public Dictionary<EExtraMarkType, ReplaceInfo> replace_info;
    public Dictionary<EExtraMarkType, ReplaceInfo> replace_info_low = Chances(6, 3, 4);
    public Dictionary<EExtraMarkType, ReplaceInfo> replace_info_medium = Chances(8, 4, 6);
    public Dictionary<EExtraMarkType, ReplaceInfo> replace_info_high = Chances(12, 6, 9);

    SpinResult m_spin_result;

    public SlotModel()
    {
        string[] colors = { "red", "white", "blue" };
        int[] seven_pay = { 100, 60, 40 };
        AddMark("cherry", EExtraMarkType.mark, EExtraMarkGroup.fruit, 1, 5);
        AddMark("lemon", EExtraMarkType.mark, EExtraMarkGroup.fruit, 2, 5);
        AddMark("plum", EExtraMarkType.mark, EExtraMarkGroup.fruit, 3, 5);
        for (int i = 0; i < 3; i++)
            AddMark("bar_" + colors[i], EExtraMarkType.mark, EExtraMarkGroup.bar, i + 1, 20);
        for (int i = 0; i < 3; i++)
            AddMark("seven_" + colors[i], EExtraMarkType.mark, EExtraMarkGroup.seven, i + 1, seven_pay[i]);
        // Extra marks get group 0, which is fruit, and color 0; SpinResult.Meets decides them by
        // type before any rule, so these values never count.
        AddMark("wild", EExtraMarkType.wild, 0, 0, 0);
        AddMark("bonus", EExtraMarkType.bonus, 0, 0, 0).animationInfo =
            new MarkAnimationInfo { prefix = "bonus_", sprite = "mark_bonus_on", dy = 0 };
        AddMark("scatter", EExtraMarkType.scatter, 0, 0, 0);

        int[][] rows = { new[] { 1, 1, 1 }, new[] { 0, 0, 0 }, new[] { 2, 2, 2 }, new[] { 0, 1, 2 }, new[] { 2, 1, 0 } };
        for (int i = 0; i < rows.Length; i++)
            lines_info[i + 1] = new LineInfo { id = i + 1, rows = rows[i] };

        for (int id = 0; id < 3; id++)
            barabans_info.Add(new BarabanInfo { id = id, pos = new Vector2(-160 + 160 * id, 0),
                rotate_direction = ERotateDirection.Down, marks_on_screen = 3 });

        changeExtraOriginal();
    }

    MarkInfo AddMark(string name, EExtraMarkType type, EExtraMarkGroup group, int color, int pay)
    {
        MarkInfo mark = new MarkInfo { id = marks_info.Count, spriteName = "mark_" + name, markType = type,
            group = group, color = color, pay = pay };
        marks_info[mark.id] = mark;
        return mark;
    }

    static Dictionary<EExtraMarkType, ReplaceInfo> Chances(int wild, int bonus, int scatter)
    {
        return new Dictionary<EExtraMarkType, ReplaceInfo> {
            { EExtraMarkType.wild, new ReplaceInfo { chance = wild } },
            { EExtraMarkType.bonus, new ReplaceInfo { chance = bonus } },
            { EExtraMarkType.scatter, new ReplaceInfo { chance = scatter } } };
    }

    void CopyChance(Dictionary<EExtraMarkType, ReplaceInfo> from, EExtraMarkType type)
    {
        // A fresh ReplaceInfo, so later changes to replace_info leave the presets as they were; a
        // type missing from the presets throws.
        replace_info[type] = new ReplaceInfo { chance = from[type].chance };
    }

    public void changeExtraLow(EExtraMarkType type)
    {
        CopyChance(replace_info_low, type);
    }
    public void changeExtraMedium(EExtraMarkType type)
    {
        CopyChance(replace_info_medium, type);
    }
    public void changeExtraHigh(EExtraMarkType type)
    {
        CopyChance(replace_info_high, type);
    }
    public void changeExtraOriginal()
    {
        // Replaces the whole dictionary, so all three types return to 4, 2 and 3 percent.
        replace_info = Chances(4, 2, 3);
    }

    /// <summary>
    /// Needs UISlotController.instance with its atlases set; done is called before this returns.
    /// </summary>
    public void InitAtlases(Action done)
    {
        UISlotController controller = UISlotController.instance;
        foreach (MarkInfo mark in marks_info.Values)
        {
            mark.spriteAtlas = controller.marksAtlas;
            mark.blurspriteAtlas = controller.blurMarksAtlas;
            if (mark.animationInfo != null)
                mark.animationInfo.atlas = controller.bonusAtlas;
        }
        done();
    }

    // A random ordinary mark, which each extra type in turn replaces by its chance.
    MarkInfo RandomMark()
    {
        List<MarkInfo> marks = new List<MarkInfo>(marks_info.Values);
        List<MarkInfo> ordinary = marks.FindAll(m => m.markType == EExtraMarkType.mark);
        MarkInfo mark = ordinary[UnityEngine.Random.Range(0, ordinary.Count)];
        // Each extra type rolls 0 to 99 on its own and takes over if the roll is under its chance,
        // a later match overriding an earlier one. With the base 4, 2 and 3 percent, about 91
        // percent of cells stay ordinary (0.96 × 0.98 × 0.97).
        foreach (KeyValuePair<EExtraMarkType, ReplaceInfo> entry in replace_info)
            if (UnityEngine.Random.Range(0, 100) < entry.Value.chance)
                mark = marks.Find(m => m.markType == entry.Key);
        return mark;
    }

    List<MarkInfo> RandomMarks(int count)
    {
        List<MarkInfo> marks = new List<MarkInfo>();
        for (int i = 0; i < count; i++)
            marks.Add(RandomMark());
        return marks;
    }

    public void GenerateBarabans(UISlotController controller)
    {
        // One mark more than the reel shows: 4 marks for the 3 on screen.
        controller.barabans = barabans_info.ConvertAll(
            bi => UIBarabanTools.GenerateBaraban(bi, controller, RandomMarks(bi.marks_on_screen + 1))).ToArray();
    }

    public void Spin(float bet, int lines, UIBaraban[] barabans)
    {
        List<List<MarkInfo>> columns = new List<List<MarkInfo>>();
        foreach (UIBaraban baraban in barabans)
        {
            List<MarkInfo> column = RandomMarks(baraban.sprite_count);
            columns.Add(column);
            // The second argument grows by half a unit per reel: 1, 1.5 and 2 for reels 0 to 2.
            baraban.Spin(column, 1 + 0.5f * baraban.id);
        }
        m_spin_result = new SpinResult(this, columns, bet, lines);
    }

    public void Stop(UIBaraban[] barabans)
    {
        foreach (UIBaraban baraban in barabans)
            baraban.Stop();
    }

    public SpinResult GetSpinResult()
    {
        return m_spin_result;
    }
}
