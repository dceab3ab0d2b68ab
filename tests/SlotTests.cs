/*
 * Drives the slot scene through its entry points: it clicks the spin button by message, advances
 * simulated time with Program.Run, and checks coins, events, windows and reel sprites. Private
 * state is read by reflection, and Force sets the wild, bonus and scatter chances. The PlayerPrefs
 * counters saved at construction are written back in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Each test builds the example's scene, runs its first frame and destroys it after.
public class SlotTests : IDisposable
{
    /// <summary>
    /// These are read before any test touches them, and Dispose writes them back, defaulting to 0
    /// and 500 when unset.
    /// </summary>
    readonly int m_total_spin = PlayerPrefs.GetInt(Player.TOTAL_SPIN, 0);
    readonly int m_rate_us_target = PlayerPrefs.GetInt(Player.RATE_US_TARGET, 500);
    readonly UISlotController controller;
    int spins;

    public SlotTests()
    {
        // A fresh player for each test; the coin asserts count from its 1000.
        World.player = new Player();
        controller = Program.BuildScene();
        // This is a separate atlas object over the same sprites, so Assert.Same can tell the
        // blurred spinning state from the stopped one.
        controller.blurMarksAtlas = new UIAtlas { spriteList = controller.marksAtlas.spriteList };
        UISlotController.OnSpinEvent += CountSpin;
        Program.Run(Program.Frame);
    }

    public void Dispose()
    {
        // Static state outlives the test object, so auto mode and the spin handler are reset here.
        UISpinButton.AutoMode = false;
        // Closing a window can bring up a queued one, such as rate-us after level-up, hence the
        // loop.
        while (WindowManager.current_window != null)
            WindowManager.close_window();
        UISlotController.OnSpinEvent -= CountSpin;
        UnityEngine.Object.Destroy(controller.gameObject);
        PlayerPrefs.SetInt(Player.TOTAL_SPIN, m_total_spin);
        PlayerPrefs.SetInt(Player.RATE_US_TARGET, m_rate_us_target);
    }

    void CountSpin()
    {
        spins++;
    }

    SlotModel Model
    {
        // Reads the private m_slot by name, so renaming that field breaks these tests only at run
        // time.
        get { return (SlotModel)typeof(UISlotController).GetField("m_slot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller); }
    }

    /// <summary>
    /// Tests pass 0 to keep an extra mark out and 100 to force it in.
    /// </summary>
    void Force(int wild, int bonus, int scatter)
    {
        Model.replace_info[EExtraMarkType.wild].chance = wild;
        Model.replace_info[EExtraMarkType.bonus].chance = bonus;
        Model.replace_info[EExtraMarkType.scatter].chance = scatter;
    }

    static void Click()
    {
        // Sends the same message a UI click would, so the button's own handler runs.
        Program.SpinButton.gameObject.SendMessage("OnClick");
    }

    // The reels show the model's result, row 0 first, in the marks' own atlas.
    void AssertReelsShowTheResult()
    {
        // m_columns holds one list of marks per reel, compared row by row with what that reel
        // shows.
        List<List<MarkInfo>> columns = (List<List<MarkInfo>>)typeof(SpinResult)
            .GetField("m_columns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Model.GetSpinResult());
        for (int i = 0; i < 3; i++)
        {
            List<UIBarabanSprite> sprites = controller.barabans[i].GetSpritesResult();
            Assert.Equal(columns[i], sprites.ConvertAll(s => s.markInfo));
            // Once stopped, the sprites are back on the sharp atlas rather than the blurred one.
            Assert.All(sprites, s => Assert.Same(controller.marksAtlas, s.atlas));
        }
    }

    static List<string> Names(Transform parent)
    {
        return parent.children.ConvertAll(t => t.gameObject.name);
    }

    [Fact]
    public void StartMakesThreeReelsOfPlacedSpritesWithTheAtlases()
    {
        for (int i = 0; i < 3; i++)
        {
            UIBaraban baraban = controller.barabans[i];
            Assert.Equal("Baraban" + i, baraban.gameObject.name);
            Assert.Equal(i, baraban.id);
            Assert.Equal(-160 + 160 * i, baraban.transform.localPosition.x);
            // Three visible rows plus the spare slot that StopRotation leaves at the finish side.
            Assert.Equal(4, baraban.transform.children.Count);
            for (int row = 0; row < 3; row++)
                Assert.Equal(143.33f * (1 - row), baraban.GetSpritesResult()[row].transform.localPosition.y, 2);
        }
        Assert.Same(controller.marksAtlas, controller.GetMarkInfoById(0).spriteAtlas);
        Assert.Same(controller.blurMarksAtlas, controller.GetMarkInfoById(0).blurspriteAtlas);
        Assert.Same(controller.bonusAtlas, controller.GetMarkInfoById(10).animationInfo.atlas);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(new[] { expected.x, expected.y }, new[] { actual.x, actual.y }, (a, b) => Math.Abs(a - b) < 0.01f);
    }

    [Theory]
    [InlineData(ERotateDirection.Down, 0, -1)]
    [InlineData(ERotateDirection.Up, 0, 1)]
    [InlineData(ERotateDirection.Left, -1, 0)]
    [InlineData(ERotateDirection.Right, 1, 0)]
    public void ReelGeometryFollowsTheRotateDirection(ERotateDirection direction, int dx, int dy)
    {
        UIBaraban baraban = new GameObject("Reel").AddComponent<UIBaraban>();
        baraban.rotateDirection = direction;
        baraban.sprite_count = 3;
        baraban.visible_size = new Vector2(150, 450);
        UIBarabanTools.CalcProperties(baraban);
        Vector3 way = new Vector3(dx, dy);
        // With sprite_count 3, step is a third of the length along the roll (450/3 = 150 or 150/3
        // = 50), and finish lies two steps from the centre.
        float half = dx != 0 ? 100 : 300;
        float step = dx != 0 ? 50 : 150;
        Near(way * half, baraban.finish_position);
        Near(way * -half, baraban.start_position);
        Assert.Equal(225, baraban.visible_rect.yMax);

        UIBarabanSprite sprite = UIBarabanTools.GenerateSprite(baraban, controller.GetMarkInfoById(0), 1);
        // Index 1 lands one step in from finish, the same slot StopRotation gives it.
        Near(way * (half - step), sprite.transform.localPosition);
        Assert.False(UIBarabanTools.CheckSpritePosition(sprite, baraban));
        sprite.transform.localPosition = way * (half + 10);
        // Past finish by 10, the sprite wraps back by the full 2 × half span, and
        // CheckSpritePosition reports the jump.
        Assert.True(UIBarabanTools.CheckSpritePosition(sprite, baraban));
        Near(way * (10 - half), sprite.transform.localPosition);

        // only a reel that rolls down measures how far a mark stands out of sight
        sprite.transform.localPosition = new Vector3(0, -200);
        sprite.transform.localScale = new Vector3(1, 100, 1);
        // A mark 100 high centred at -200 reaches down to -250, which is 25 below the rect's
        // bottom at -225, a quarter of its height.
        Assert.Equal(dy == -1 ? 0.25f : 0, UIBarabanTools.GetVisibleCoeffs(baraban, sprite.transform).yMin, 3);
        UnityEngine.Object.Destroy(baraban.gameObject);
    }

    [Fact]
    public void PaytableQueriesAnswerTheModel()
    {
        Assert.Equal(new[] { 3, 2, 1, 10, 30 }, new[] { controller.GetAnyColor1Ratio(), controller.GetAnyColor2Ratio(),
            controller.GetAnyColor3Ratio(), controller.GetAnyBarRatio(), controller.GetAnySevenRatio() });
        Assert.Equal(new[] { 10, 30, 50 }, new[] { controller.GetArrangedColorRatio(EExtraMarkGroup.fruit),
            controller.GetArrangedColorRatio(EExtraMarkGroup.bar), controller.GetArrangedColorRatio(EExtraMarkGroup.seven) });
        MarkInfo seven = controller.GetMarkInfoById(6);
        Assert.Equal("mark_seven_red", seven.spriteName);
        // Mark 6 is the red seven paying 100, the same ratio three of it earn in
        // LinePaysTheBestRuleItMeets.
        Assert.Equal(100, seven.pay);
    }

    [Fact]
    public void SpinTakesTheBetAndStopsTheReelsInOrderOnTheResult()
    {
        int can_stop = 0;
        List<int> stopped = new List<int>();
        UISlotController.Event onCanStop = () => can_stop++;
        UIBaraban.Event onStop = b => stopped.Add(b.id);
        UISlotController.OnCanStopEvent += onCanStop;
        UIBaraban.OnBarabanStop += onStop;
        // With all three chances at 0, no wild, bonus or scatter is put in.
        Force(0, 0, 0);

        Click();
        UIBarabanSprite sprite = controller.barabans[0].GetSpritesResult()[0];
        // One click takes the bet of 5 and gives 5 experience.
        Assert.Equal(995, World.player.get_monets());
        Assert.Equal(5, World.player.get_experience());
        Assert.Equal(1, spins);
        Assert.Same(controller.blurMarksAtlas, sprite.atlas);
        float y = sprite.transform.localPosition.y;
        Program.Run(0.15f);
        // The can-stop event comes between 0.15 and 0.25 s after the click, and by then the
        // sprites have moved.
        Assert.Equal(0, can_stop);
        Program.Run(0.1f);
        Assert.Equal(1, can_stop);
        Assert.NotEqual(y, sprite.transform.localPosition.y);
        Program.Run(0.8f);
        // The reels stop in id order, the first by 1.05 s and each next one within a further 0.5
        // s.
        Assert.Equal(new[] { 0 }, stopped);
        Program.Run(0.5f);
        Assert.Equal(new[] { 0, 1 }, stopped);
        Program.Run(0.5f);
        Assert.Equal(new[] { 0, 1, 2 }, stopped);
        AssertReelsShowTheResult();

        UISlotController.OnCanStopEvent -= onCanStop;
        UIBaraban.OnBarabanStop -= onStop;
    }

    [Fact]
    public void SecondClickStopsEveryReelAtTheNextFrame()
    {
        Force(0, 0, 0);
        Click();
        Program.Run(0.3f);
        // A click while spinning calls Stop, which only moves the stop time to now.
        Click();
        Assert.True(UISlotController.isPlaying);
        // The next frame's Update passes that time and ends the spin.
        Program.Run(Program.Frame);
        Assert.False(UISlotController.isPlaying);
        AssertReelsShowTheResult();
    }

    [Fact]
    public void WithoutEnoughCoinsTheAddFundsWindowShows()
    {
        int cancels = 0;
        UISlotController.Event onCancel = () => cancels++;
        UISlotController.OnSpinCancelEvent += onCancel;
        // This bet is more than the player's coins can cover.
        World.player.set_last_bet(1000);
        UISpinButton.AutoMode = true;

        Click();
        // The refused spin opens the add-funds window, cancels auto mode and takes no coins.
        Assert.Equal(EGameWindow.wnd_add_found, WindowManager.current_window);
        Assert.Equal(1, cancels);
        Assert.False(UISpinButton.AutoMode);
        Assert.Equal(1000, World.player.get_monets());
        Assert.False(UISlotController.isPlaying);
        UISlotController.OnSpinCancelEvent -= onCancel;
    }

    // marks by id: 0 cherry, 1 lemon, 2 plum, 3..5 bars, 6..8 sevens (red, white, blue), 9 wild, 10 bonus, 11 scatter
    [Theory]
    [InlineData(6, 6, 6, 100)]
    [InlineData(0, 1, 2, 10)]
    [InlineData(2, 1, 0, 0)]
    [InlineData(3, 4, 5, 30)]
    [InlineData(6, 7, 8, 50)]
    [InlineData(6, 8, 7, 30)]
    [InlineData(3, 5, 3, 10)]
    [InlineData(0, 3, 6, 3)]
    [InlineData(2, 5, 8, 1)]
    [InlineData(9, 9, 9, 100)]
    [InlineData(9, 7, 8, 50)]
    [InlineData(0, 9, 0, 5)]
    [InlineData(0, 11, 0, 0)]
    public void LinePaysTheBestRuleItMeets(int mark0, int mark1, int mark2, int ratio)
    {
        // The top and bottom rows are scatters, which pay no line (see the 0, 11, 0 case), so only
        // the middle line can win.
        SlotModel slot = new SlotModel();
        List<List<MarkInfo>> columns = new List<List<MarkInfo>>();
        foreach (int id in new[] { mark0, mark1, mark2 })
            columns.Add(new List<MarkInfo> { slot.marks_info[11], slot.marks_info[id], slot.marks_info[11] });
        // With a bet of 2 on 5 lines, a winning line pays 2 × its ratio: 6, 6, 6 gives 200.
        List<SpinResult.WonLineInfo> won = new SpinResult(slot, columns, 2, 5).GetWonLines();
        Assert.Equal(ratio == 0 ? 0 : 1, won.Count);
        if (ratio > 0)
            Assert.Equal(2 * ratio, won[0].win);
    }

    [Fact]
    public void WildLinePaysFiveOrTenTimesAfterTheRouletteOnAFreeBoostedSpin()
    {
        List<string> found = new List<string>();
        float won = -1;
        UISlotController.EventGameMark onFound = (type, count) => found.Add(type + " " + count);
        UISlotController.EventWin onWin = info => won = info.coins;
        UISlotController.OnGameMarkFound += onFound;
        UISlotController.OnWinEvent += onWin;
        Force(100, 0, 0);
        // The free spin and a boost of 3 both multiply the win and are used up by it.
        World.player.set_free_spins_count(1);
        World.player.set_boost_counter(3);

        Click();
        Program.Run(2.1f);
        // The wild roulette holds the buttons and the win past 2.1 s, and by 4.1 s both are
        // released.
        Assert.True(ScreenSlots.buttons_locked);
        Assert.Equal(-1, won);
        Program.Run(2f);
        Assert.False(ScreenSlots.buttons_locked);
        string face = controller.barabans[0].GetSpritesResult()[0].spriteName;
        // Every wild settles on the same face, x5 or x10.
        Assert.Contains(face, new[] { "mark_wild_x5", "mark_wild_x10" });
        Assert.All(controller.GetSpritesByType(EExtraMarkType.wild), s => Assert.Equal(face, s.spriteName));
        // five lines of wilds pay the seven's 100 each, times 5 or 10, the free spins' 2 and the boost's 3
        float expected = 5 * 100 * (face == "mark_wild_x5" ? 5 : 10) * 2 * 3;
        Assert.Equal(expected, won);
        // A free spin takes no bet, so the coins rise by the whole win.
        Assert.Equal(1000 + expected, World.player.get_monets());
        Assert.Equal(0, World.player.get_free_spins_count());
        Assert.Equal(0, World.player.get_boost_counter());
        // All nine cells are wild, and they are reported once as a single event.
        Assert.Equal(new[] { "wild 9" }, found);
        Assert.Equal(EGameWindow.wnd_mega_win, WindowManager.current_window);
        // The spin count is saved to PlayerPrefs, and Dispose puts it back afterwards.
        Assert.Equal(m_total_spin + 1, PlayerPrefs.GetInt(Player.TOTAL_SPIN, 0));
        UISlotController.OnGameMarkFound -= onFound;
        UISlotController.OnWinEvent -= onWin;
    }

    [Fact]
    public void ScattersAddFreeSpinsAndShineAndABonusQueuesTheMysteryBonus()
    {
        Force(0, 0, 100);
        Click();
        Program.Run(2.1f);
        Assert.Equal(5, World.player.get_free_spins_count());
        // The bet of 5 is taken and a win of 5 comes back, with 5 free spins added.
        Assert.Equal(1000 - 5 + 5, World.player.get_monets());
        Assert.All(controller.GetSpritesByType(EExtraMarkType.scatter), s => Assert.True(s.GetComponent<TweenMarkShine>().enabled));

        Force(0, 100, 0);
        // Auto mode is on here; it stays on only when the drawn bonus is not the wheel.
        UISpinButton.AutoMode = true;
        Click();
        Program.Run(2.2f);
        Assert.Equal(EGameWindow.wnd_mystery_bonus, WindowManager.current_window);
        object[] param = (object[])WindowManager.current_param;
        Assert.Equal(true, param[1]);
        Assert.Equal((World.EBonus)param[0] != World.EBonus.wheel, UISpinButton.AutoMode);
        // The bonus sprite pulses with TweenMark, switches to its lit sprite and gets an Animation
        // sibling playing bonus frames.
        UIBarabanSprite bonus = controller.barabans[0].GetSpritesResult()[0];
        Assert.NotNull(bonus.GetComponent<TweenMark>());
        Assert.Equal("mark_bonus_on", bonus.spriteName);
        Transform animation = bonus.transform.parent.children.Find(t => t.gameObject.name == "Animation");
        Assert.StartsWith("bonus_", animation.GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void WinsOfFeedbackBigAndMegaSizeShowTheirWindowsAndThenRateUs()
    {
        Force(0, 0, 100);
        World.player.set_last_bet_lines(1);
        UILabel label = controller.feedbackLabel;
        Click();
        Program.Run(2.1f);
        Assert.True(label.gameObject.activeSelf);
        // The label text is a GameConfData feedback name in upper case, with the underscore shown
        // as a space.
        Assert.Contains(label.text, new[] { "NICE WIN", "GREAT WIN", "SUPER WIN" });
        Assert.Null(WindowManager.current_window);
        Program.Run(2.1f);
        // 2.1 s later the label hides and is back at y 0.
        Assert.False(label.gameObject.activeSelf);
        Assert.Equal(0, label.transform.localPosition.y, 2);

        // a boosted free spin: 5 x 3 for a total bet of 1
        PlayerPrefs.SetInt(Player.TOTAL_SPIN, 499);
        // This spin brings the count to the 500 target, so rate-us waits behind the big-win
        // window, and the target moves to 1000.
        PlayerPrefs.SetInt(Player.RATE_US_TARGET, 500);
        World.player.set_boost_counter(3);
        Click();
        Program.Run(2.1f);
        Assert.Equal(EGameWindow.wnd_big_win, WindowManager.current_window);
        WindowManager.close_window();
        Assert.Equal(EGameWindow.wnd_rate_us, WindowManager.current_window);
        Assert.Equal(1000, PlayerPrefs.GetInt(Player.RATE_US_TARGET, 500));
    }

    [Fact]
    public void LevelUpRestartsExperienceRaisesTheBetAndQueuesItsWindows()
    {
        List<int> lines = new List<int>();
        Action<int> onLines = n => lines.Add(n);
        Player.onLinesCountUpdated += onLines;
        // At level 4, GameData.experience_for_levelup asks 400, so after 396 the spin's experience
        // is enough for a level-up.
        for (int i = 0; i < 3; i++)
            World.player.update_level();
        World.player.update_experience(396);
        Force(0, 0, 100);

        Click();
        Program.Run(2.1f);
        Assert.Equal(5, World.player.get_level());
        // Experience restarts at 0 instead of keeping the excess, and the bet rises to 5, matching
        // GameData.min_bet(5).
        Assert.Equal(0, World.player.get_experience());
        Assert.Equal(5, World.player.get_last_bet());
        Assert.Equal(new[] { 5 }, lines);
        Assert.Equal(EGameWindow.wnd_level_up, WindowManager.current_window);
        WindowManager.close_window();
        Assert.Equal(EGameWindow.wnd_rate_us, WindowManager.current_window);
        Player.onLinesCountUpdated -= onLines;
    }

    [Fact]
    public void AutoSpinSpinsAgainAfterALossAWinAndTheClosedWindows()
    {
        Force(0, 0, 0);
        // The first auto spin is a loss at a bet of 0.
        World.player.set_last_bet(0);
        UISpinButton.AutoMode = true;
        Click();
        Program.Run(2.1f);
        Assert.Equal(1, spins);
        Force(0, 0, 100);
        World.player.set_last_bet(1);
        // After a loss, the next spin comes within 0.8 s.
        Program.Run(0.8f);
        Assert.Equal(2, spins);
        Program.Run(2.1f);
        Force(100, 0, 0);
        // After the scatter win, the third spin comes within a further 1.1 s.
        Program.Run(1.1f);
        Assert.Equal(3, spins);

        // all the won lines at once, and the next spin waits for the mega win's window
        Program.Run(4.1f);
        Transform lines = controller.m_lines_manager.transform;
        Assert.Equal(5, lines.children.FindAll(t => t.GetComponent<TweenAlpha>().enabled).Count);
        Program.Run(1.5f);
        // No fourth spin starts while the mega-win window is open, and closing it starts one at
        // once.
        Assert.Equal(3, spins);
        WindowManager.close_window();
        Assert.Equal(4, spins);
    }

    [Fact]
    public void ExtraAnimationsRunOnTheSpritesOfAMarkType()
    {
        UIBarabanSprite sprite = controller.barabans[1].GetSpritesResult()[1];
        // Making the mark wild is enough for GetSpritesByType to pick the sprite up.
        sprite.markInfo = controller.GetMarkInfoById(9);
        Assert.Contains(sprite, controller.GetSpritesByType(EExtraMarkType.wild));
        Assert.All(controller.GetSpritesByType(EExtraMarkType.wild), s => Assert.Equal(EExtraMarkType.wild, s.markInfo.markType));

        // Two wild animations queued back to back end on the x10 face by 2.5 s.
        sprite.AnimateExtra(EExtraMarkType.wild, 2);
        sprite.AnimateExtra(EExtraMarkType.wild, 1);
        Program.Run(2.5f);
        Assert.Equal("mark_wild_x10", sprite.spriteName);
        sprite.AnimateExtra(EExtraMarkType.scatter);
        Program.Run(0.25f);
        // 0.25 s is halfway through the 0.5 s shine, where the pulse peaks: alpha = 1 - 0.5 × 1 =
        // 0.5.
        Assert.Equal(0.5f, sprite.alpha, 2);
        Assert.Null(sprite.GetComponent<TweenMark>());
        sprite.StopAnimateExtra();
        Assert.Equal("mark_wild", sprite.spriteName);
    }

    [Fact]
    public void LinesCountShowsThatManyLinesFadingOut()
    {
        World.player.set_last_bet_lines(3);
        Transform lines = controller.m_lines_manager.transform;
        Assert.Equal(new[] { "line_1", "line_2", "line_3" }, Names(lines));
        Program.Run(0.5f);
        // Each line fades from full to 0 over one second and stands at 0.5 halfway through.
        Assert.All(lines.children, t => Assert.Equal(0.5f, t.GetComponent<UISprite>().alpha, 2));
        Program.Run(0.5f);
        Assert.All(lines.children, t => Assert.Equal(0f, t.GetComponent<UISprite>().alpha, 2));
    }

    [Fact]
    public void WonLinesShowOneAfterAnotherUntilTheBetChanges()
    {
        Force(100, 0, 0);
        Click();
        Program.Run(4.1f);
        Assert.NotNull(controller.barabans[0].GetSpritesResult()[1].GetComponent<TweenMark>());
        Assert.Null(controller.barabans[0].GetSpritesResult()[0].GetComponent<TweenMark>());

        List<string> shown = new List<string>();
        // Records each change of the shown line across 110 frames: the five lines take turns and
        // then start over.
        for (int frame = 0; frame < 110; frame++, Program.Run(Program.Frame))
            if (shown.Count == 0 || shown[shown.Count - 1] != ShownLine())
                shown.Add(ShownLine());
        Assert.Equal(new[] { "line_1", "line_2", "line_3", "line_4", "line_5", "line_1" }, shown);
        // Changing the bet ends the cycle within 1.1 s.
        World.player.set_last_bet(2);
        Program.Run(1.1f);
        Assert.Null(ShownLine());
    }

    string ShownLine()
    {
        // The first line with a running fade, or null when none has one.
        Transform line = controller.m_lines_manager.transform.children.Find(t => t.GetComponent<TweenAlpha>().enabled);
        return line == null ? null : line.gameObject.name;
    }
}
