/*
 * Runs one slot round and reports its stages to the rest of the game through static events. Spin
 * checks the player's funds, charges the bet unless a free spin is left, starts the model's spin
 * and raises OnSpinEvent. When the reel with id barabans.Length - 1 stops, the round is settled in
 * order: line wins, free-spin multiplier, bonus and scatter results, boost, payout, then big-win,
 * level-up and window handling. After that, auto mode schedules the next Spin. The static
 * isPlaying flag keeps rounds from overlapping; Spin sets it, and it is cleared only after the
 * post-stop delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UISlotController : MonoBehaviour
{
    public delegate void Event();
    public delegate void EventWin(WinInfo winInfo);
    public delegate void EventGameMark(EExtraMarkType markFound, int count);

    public static event Event OnSpinEvent = null;
    public static event Event OnSpinCancelEvent = null;
    public static event Event OnStopEvent = null;
    public static event Event AnimateBonusEvent = null;
    public static event Event AnimateScatterEvent = null;
    public static event Event OnCanStopEvent = null;

    public static event EventWin OnWinEvent = null;

    public static event EventGameMark OnGameMarkFound = null;

    /// <summary>
    /// Start loads these from the game config. A chosen name is played as a sound, and the same
    /// name, with spaces and in upper case, becomes the feedback label text.
    /// </summary>
    static string[] feedbackClipNames = new string[0];

    public UILabel feedbackLabel;

    public UIBaraban[] barabans;
    public UIAtlas InterfaceAtlas;
    public UIAtlas marksAtlas;
    public UIAtlas blurMarksAtlas;
    public UIAtlas bonusAtlas;

    public UILinesManager m_lines_manager;

    public static UISlotController instance;

    public string barabansClipName;

    public float volume = 1;
    public float pitch = 1;
    SlotModel m_slot;
    Player m_player;

    /// <summary>
    /// Static, so it is shared across instances; OnDestroy resets it.
    /// </summary>
    public static bool isPlaying = false;
    bool auto_spin_mode = false;
    /// <summary>
    /// Set after the reels stop, before CheckFreeSpins decrements the count, so it describes the
    /// round just finished.
    /// </summary>
    internal bool last_spin_is_free = false;

    bool isBigMegaWin = false;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        feedbackClipNames = GameConfData.Instance.m_FeedbacksArray;
        m_player = World.player;

        m_slot = new SlotModel();
        // The reels are generated only from the callback, once the atlases are ready.
        m_slot.InitAtlases(OnInitedSlotModel);

        m_lines_manager.Init(m_slot, this);

        Player.onLinesCountUpdated += OnLinesCountChanged;
        UIBaraban.OnBarabanStop += OnBarabanStop;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public int GetAnyColor1Ratio() {
        return m_slot.anycolor1;
    }
    public int GetAnyColor2Ratio()
    {
        return m_slot.anycolor2;
    }
    public int GetAnyColor3Ratio()
    {
        return m_slot.anycolor3;
    }

    public int GetAnyBarRatio()
    {
        return m_slot.anybar;
    }
    public int GetAnySevenRatio()
    {
        return m_slot.anyseven;
    }

    public int GetArrangedColorRatio(EExtraMarkGroup group)
    {
        // Fruit and any unlisted group read index 0, bar reads index 1 and seven reads index 2.
        switch (group)
        {
            case EExtraMarkGroup.seven:
                return m_slot.arrangedcolor[2];
            case EExtraMarkGroup.bar:
                return m_slot.arrangedcolor[1];
            case EExtraMarkGroup.fruit:
            default:
                return m_slot.arrangedcolor[0];
        }
    }

    public MarkInfo GetMarkInfoById(int id)
    {
        return m_slot.marks_info[id];
    }

    void OnLinesCountChanged(int lines_count)
    {
        m_lines_manager.ShowCurrentLines(lines_count);
    }

    void OnInitedSlotModel()
    {
        m_slot.GenerateBarabans(this);
    }

    internal void Spin()
    {
        // The line display is cleared and auto mode is sampled even when a round is already
        // running and the call returns early.
        m_lines_manager.ResetAnimation();

        auto_spin_mode = UISpinButton.AutoMode;

        if (isPlaying)
        {
            return;
        }
        bool has_free_spin = m_player.get_free_spins_count() > 0;
        // The cost is the per-line bet times the line count, e.g. 2 x 20 = 40. A free spin skips
        // the charge but still adds the full cost to experience and total bets.
        float cost = (m_player.get_last_bet() * m_player.get_last_bet_lines());

        // With too few coins and no free spin, auto mode is switched off, the add-funds window
        // opens and listeners hear OnSpinCancelEvent.
        if (cost > m_player.get_monets() && !has_free_spin)
        {
            SetAutoSpinMode(false);

            WindowManager.show_window(EGameWindow.wnd_add_found);
            if (OnSpinCancelEvent != null)
                OnSpinCancelEvent();
            return;
        }

        SoundManager.PlayFX("Spin Button");

        isPlaying = true;
        if (!has_free_spin)
            m_player.update_monets(-cost);

        m_player.update_experience(cost);
        m_player.update_total_bets(cost);

        m_slot.Spin(m_player.get_last_bet(), m_player.get_last_bet_lines(), barabans);
        // Layouts with fewer than five marks shrink the panel to height 416 while spinning;
        // OnAllBarabansStop restores it to 520.
        if (barabans[0].sprite_count < 5)
        {
            GetComponent<UIPanel>().SetRect(0.0f, -1.0f, 600.0f, 416.0f);
        }

        // The long reel sound plays only when something subscribes to OnSpinEvent.
        if (OnSpinEvent != null)
        {
            OnSpinEvent();
            if (SoundManager.enable_sound)
                SoundManager.PlayLongFX(barabansClipName, volume, pitch);
        }
        StartCoroutine(RunStopEvent());
    }
    /// <summary>
    /// Listeners are told stopping is allowed 0.2 s after the spin starts; Stop itself acts
    /// whenever isPlaying is set.
    /// </summary>
    IEnumerator RunStopEvent()
    {
        yield return new WaitForSeconds(0.2f);
        if (OnCanStopEvent != null)
            OnCanStopEvent();
    }

    void OnBarabanStop(UIBaraban baraban)
    {
        if (baraban.id == barabans.Length - 1)
            OnAllBarabansStop();
    }

    internal void Stop()
    {
        if (isPlaying)
        {
            m_slot.Stop(barabans);
            SoundManager.PlayFX("stop_button");
        }
    }


    void OnAllBarabansStop()
    {
        if (barabans[0].sprite_count < 5)
        {
            GetComponent<UIPanel>().SetRect(0.0f, -1.0f, 600.0f, 520.0f);
        }

        last_spin_is_free = m_player.get_free_spins_count() > 0;
        auto_spin_mode = UISpinButton.AutoMode;
        float timeAnimationDelay = 0;

        // The order decides what gets multiplied. With line wins of 100 and a free-spin multiplier
        // of 2, the score becomes 200. Three scatters with scatterbonus 10 and a bet of 2 then add
        // 20 unmultiplied, giving 220.
        float win_sum = m_slot.GetSpinResult().CalculateWonResult(ref timeAnimationDelay);
        win_sum = CheckFreeSpins(win_sum);
        win_sum = CheckExtraMarksFound(win_sum);

        StartCoroutine(
            AfterAllBarabansStop(win_sum, timeAnimationDelay)
            );
    }
    IEnumerator AfterAllBarabansStop(float score, float timeAnimationDelay)
    {
        // The buttons stay locked while the win animation delay runs.
        if (timeAnimationDelay > 0)
        {
            ScreenSlots.LockAllButtons();

            yield return new WaitForSeconds(timeAnimationDelay);

            ScreenSlots.UnlockAllButtons();
        }
        
        if (score > 0)
        {
            // The boost multiplies the whole positive score and then resets to 0: 220 with a
            // counter of 3 pays 660.
            score = CheckBoostCounter(score);
            m_player.update_monets(score);
            m_player.update_total_wins(score);
        }
        
        // Cleared before CheckBigMegaWin sets it again; OnCloseWindowList reads it afterwards.
        isBigMegaWin = false;
        CheckBigMegaWin(score);
        CheckExperience();
        // Cleared before any next spin is scheduled, so Spin does not return early.
        isPlaying = false;
        
        if (score == 0)
        {
            if(auto_spin_mode)
            {
                // The next auto spin is scheduled here only when no windows are queued; otherwise
                // OnCloseWindowList starts it once the windows close.
                if(WindowManager.WindowsCountInList == 0)
                    StartCoroutine("wait_for_second", 0.8f);
                SoundManager.PlayFX("cut_4_nojny");
            }
        }
        else
        {
            SoundManager.PlayFX("cash");
            if (auto_spin_mode)
            {
                m_lines_manager.ShowAllLines();
                // In auto mode, a win shows all won lines, clears the line list after 0.5 s and
                // spins again after 1 s.
                StartCoroutine("wait_and_hide_win_lines", 0.5f);
                if (WindowManager.WindowsCountInList == 0)
                    StartCoroutine("wait_for_second", 1.0f);
            }
            else
                m_lines_manager.ShowWonLines();

        }
        if (WindowManager.WindowsCountInList > 0)
            WindowManager.show_windows_list(OnCloseWindowList);

        if (OnStopEvent != null)
            OnStopEvent();

        if (OnWinEvent != null)
        {
            WinInfo winInfo = new WinInfo();
            winInfo.auto_spin_mode = auto_spin_mode;
            winInfo.coins = score;
            OnWinEvent(winInfo);
        }
        SoundManager.StopFX("bonus_rotation");
        SpinCounter.AddSpin();
    }
    float CheckExtraMarksFound(float score)
    {
        Dictionary<EExtraMarkType, int> extraResult = m_slot.GetSpinResult().CheckExtraMark();
        foreach (KeyValuePair<EExtraMarkType, int> entry in extraResult)
        {
            // Plain marks are ignored. Bonus marks queue the mystery window, and scatter marks add
            // their payout. Any other type is forwarded to OnGameMarkFound with its count.
            switch (entry.Key)
            {
                case EExtraMarkType.mark:
                    {
                        break;
                    }
                case EExtraMarkType.bonus: {
                        CheckBonus(entry.Value);
                    }
                    break;
                case EExtraMarkType.scatter: { 
                        score += CheckScatters(entry.Value);
                    }
                    break;
                default:{
                        if (OnGameMarkFound != null)
                        {
                            OnGameMarkFound(entry.Key, entry.Value);
                        }
                    }
                    break;
            }
        }

        return score;
    }

    void OnCloseWindowList()
    {
        // The rate-us prompt follows a big or mega win once total spins reach the target, which
        // defaults to 500. The target then rises by 500, e.g. from 500 to 1000.
        if (isBigMegaWin && PlayerPrefs.GetInt(Player.TOTAL_SPIN, 0) >= PlayerPrefs.GetInt(Player.RATE_US_TARGET, 500))
        {
            PlayerPrefs.SetInt(Player.RATE_US_TARGET, PlayerPrefs.GetInt(Player.RATE_US_TARGET, 500) + 500);
            PlayerPrefs.Save();
            WindowManager.show_window(EGameWindow.wnd_rate_us);
        }

        // Auto spins that waited for queued windows resume here.
        if (UISpinButton.AutoMode)
        {
            Spin();
        }
    }
    float CheckFreeSpins(float score)
    {
        if (m_player.get_free_spins_count() > 0)
        {
            // Only scores reaching this point are multiplied, and one free spin is used up, even
            // when the score is 0.
            score *= m_player.get_free_spins_multiple();
            m_player.set_free_spins_count(m_player.get_free_spins_count() - 1);
        }
        return score;
    }

    float CheckBoostCounter(float score)
    {
        if (m_player.get_boost_counter() > 0)
        {
            score *= m_player.get_boost_counter();
            m_player.set_boost_counter(0);
        }
        return score;
    }
    float CheckScatters(int scatter_count)
    {
        if (scatter_count >= 3)
        {
            // Three or more scatters grant 5 free spins and pay scatterbonus times the per-line
            // bet; fewer pay nothing.
            World.player.set_free_spins_count(World.player.get_free_spins_count() + 5);
            if(AnimateScatterEvent != null)
            {
                AnimateScatterEvent();
            }
            return m_slot.scatterbonus * World.player.get_last_bet();
        }
        return 0;
    }

    void CheckBonus(int bonus_count)
    {
        if (bonus_count >= 1)
        {
            World.EBonus bonus = World.GetRandomGame();
            bool can_continue = UISpinButton.AutoMode;
            // can_continue is read before this line, so it keeps the player's auto setting even
            // when auto mode is switched off for the default bonus value.
            if (bonus == default(World.EBonus))
                SetAutoSpinMode(false);

            WindowManager.add_window_to_show_list(EGameWindow.wnd_mystery_bonus, new object[] { bonus, can_continue }, null);
            if (AnimateBonusEvent != null)
                AnimateBonusEvent();
        }
    }
    void CheckChangeExpire()
    {
        // The extra-mark table is picked by player age: the first play, within 2 days of first
        // entry, within 7 days, or otherwise the originals. Each branch passes only the first key
        // that its dictionary enumerates.
        if(m_player.play_times() == 1)
        {
            Dictionary<EExtraMarkType, ReplaceInfo>.KeyCollection.Enumerator e = m_slot.replace_info_high.Keys.GetEnumerator();
            e.MoveNext();
            m_slot.changeExtraHigh(e.Current);
        }
        else if (m_player.get_first_time_enter().AddDays(2d) > DateTime.Now)
        {
            Dictionary<EExtraMarkType, ReplaceInfo>.KeyCollection.Enumerator e = m_slot.replace_info_medium.Keys.GetEnumerator();
            e.MoveNext();
            m_slot.changeExtraMedium(e.Current);
        }
        else if (m_player.get_first_time_enter().AddDays(7d) > DateTime.Now)
        {
            Dictionary<EExtraMarkType, ReplaceInfo>.KeyCollection.Enumerator e = m_slot.replace_info_high.Keys.GetEnumerator();
            e.MoveNext();
            m_slot.changeExtraLow(e.Current);
        }
        else
        {
            m_slot.changeExtraOriginal();
        }
    }

    void CheckBigMegaWin(float win_sum)
    {
        if (win_sum == 0)
        {
            return;
        }
        // The win is compared to the total bet, e.g. 400 on 40 is 10x. It is checked against
        // megawin, then bigwin, then feedback, so only the highest tier reached applies. The
        // windows receive the win, the multiple and the bounds of their tier, and the mega tier's
        // upper bound is megawin + 20.
        float total_bet = m_player.get_last_bet() * m_player.get_last_bet_lines();
        float x_bet = win_sum / total_bet;

        if (x_bet >= m_slot.megawin)
        {
            WindowManager.add_window_to_show_list(EGameWindow.wnd_mega_win, new float[] { win_sum, x_bet, m_slot.megawin, m_slot.megawin + 20 });
            isBigMegaWin = true;
        }
        else if (x_bet >= m_slot.bigwin)
        {
            WindowManager.add_window_to_show_list(EGameWindow.wnd_big_win, new float[] { win_sum, x_bet, m_slot.bigwin, m_slot.megawin });
            isBigMegaWin = true;


        }
        else if (x_bet >= m_slot.feedback)
        {
            string clipName = feedbackClipNames[UnityEngine.Random.Range(0, feedbackClipNames.Length)];
            SoundManager.PlayFX(clipName);

            clipName = clipName.Replace('_', ' ').ToUpper();

            feedbackLabel.text = clipName;
            // The label pops from tiny scale and fades in while rising 90 and growing to 0.76 over
            // 0.5 s. handleFeedback then chains the next stages.
            feedbackLabel.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            feedbackLabel.gameObject.SetActive(true);
            TweenAlpha t = TweenAlpha.Begin(feedbackLabel.gameObject, 0.5f, 1);
            TweenPosition.Begin(feedbackLabel.gameObject, 0.5f, feedbackLabel.transform.localPosition + new Vector3(0, 90));
            TweenScale.Begin(feedbackLabel.gameObject, 0.5f, new Vector3(0.76f, 0.76f, 1));
            t.eventReceiver = gameObject;
            t.callWhenFinished = "handleFeedback";
        }
    }

    int handleFeedbackCount = 0;
    public void handleFeedback(UITweener sender)
    {

        // Stage 1 holds the label at full alpha for 1 s. Stage 2 fades it out while rising another
        // 90 and scaling to 1. Stage 3 hides it and moves it down 180, undoing both rises, then
        // resets the counter for the next feedback.
        handleFeedbackCount++;
        switch (handleFeedbackCount)
        {
            case 1:
                {
                   
                    TweenAlpha t = TweenAlpha.Begin(feedbackLabel.gameObject, 1f, 1);
               
                 
                    t.eventReceiver = gameObject;
                    t.callWhenFinished = "handleFeedback";
                }
                break;
            case 2:
                {
                    TweenAlpha t = TweenAlpha.Begin(feedbackLabel.gameObject, 0.5f, 0);
                    TweenPosition.Begin(feedbackLabel.gameObject, 0.5f, feedbackLabel.transform.localPosition + new Vector3(0, 90));
                    TweenScale.Begin(feedbackLabel.gameObject, 0.5f, Vector3.one);
                    t.eventReceiver = gameObject;
                    t.callWhenFinished = "handleFeedback";
                }
                break;
            case 3:
                feedbackLabel.gameObject.SetActive(false);
                feedbackLabel.transform.localPosition = feedbackLabel.transform.localPosition - new Vector3(0, 180);
                handleFeedbackCount = 0;
                break;
        }
    }

    void CheckExperience()
    {
        // A level-up clears the bet count and experience, rounds the coins, raises the level and
        // lifts the bet to the new level's minimum. It queues the level-up window, plus rate-us on
        // reaching level 5.
        if (m_player.get_experience() >= GameData.experience_for_levelup(m_player.get_level()))
        {
            m_player.update_num_bets(-m_player.num_bets());
            m_player.update_experience(-m_player.get_experience());
            m_player.ceil_monets();

            int lvl = m_player.update_level();

            float new_min_bet = GameData.min_bet(lvl);

            if (m_player.get_last_bet() < new_min_bet)
                m_player.set_last_bet(new_min_bet);
            m_player.set_last_bet_lines(m_player.get_last_bet_lines());

            WindowManager.add_window_to_show_list(EGameWindow.wnd_level_up);
            if (lvl == 5)
            {
                WindowManager.add_window_to_show_list(EGameWindow.wnd_rate_us);
            }
        }
    }

    private IEnumerator wait_and_hide_win_lines(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        m_lines_manager.ResetAnimation();
    }
    private IEnumerator wait_for_second(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Auto mode is checked again after the wait, in case it was turned off in the meantime.
        if (UISpinButton.AutoMode)
        {
            Spin();
        }
        yield return 0;
    }

    internal void SetAutoSpinMode(bool auto_spin)
    {
        UISpinButton.AutoMode = auto_spin;
    }

    internal List<UIBarabanSprite> GetSpritesByType(EExtraMarkType markType)
    {
        List<UIBarabanSprite> result = new List<UIBarabanSprite>();
        for(int i=0; i< barabans.Length; i++)
        {
            // Collects, from every reel, the result sprites whose mark is of the requested type.
            foreach(UIBarabanSprite sprite in barabans[i].GetSpritesResult())
            {
                if(sprite.markInfo.markType == markType)
                {
                    result.Add(sprite);
                }
            }
        }
        return result;
    }

    public class WinInfo
    {
        public float coins;
        public bool auto_spin_mode;
    }

    void OnDestroy()
    {
        // isPlaying is static, so it is reset here to keep a later controller from being blocked.
        isPlaying = false;
        UIBaraban.OnBarabanStop -= OnBarabanStop;
        Player.onLinesCountUpdated -= OnLinesCountChanged;
    }
}
