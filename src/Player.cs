/*
 * Keeps the player's coins, bet, line count, level, experience and play counters in memory,
 * starting from 1000 coins, a bet of 1, 5 lines and level 1. Only the bet and line setters raise
 * events; all other changes are silent.
 */
using System;

public class Player
{
    // PlayerPrefs keys
    public const string TOTAL_SPIN = "total_spin";
    public const string RATE_US_TARGET = "rate_us_target";

    /// <summary>
    /// Raised by set_last_bet with the old bet first, then the new one.
    /// </summary>
    public static event Action<float, float> onPlayerBetChanged;
    public static event Action<int> onLinesCountUpdated;

    float m_monets = 1000;
    float m_last_bet = 1;
    int m_last_bet_lines = 5;
    int m_level = 1;
    float m_experience;
    int m_num_bets;
    float m_total_bets;
    float m_total_wins;
    int m_free_spins_count;
    int m_free_spins_multiple = 2;
    int m_boost_counter;
    int m_play_times = 1;
    DateTime m_first_time_enter = DateTime.Now;

    public float get_monets() { return m_monets; }
    /// <summary>
    /// Adds delta, negative to charge; nothing stops the balance from going below zero.
    /// </summary>
    public void update_monets(float delta) { m_monets += delta; }
    /// <summary>
    /// Rounds up any fraction: 12.2 coins become 13.
    /// </summary>
    public void ceil_monets() { m_monets = (float)Math.Ceiling(m_monets); }

    public float get_last_bet() { return m_last_bet; }
    public void set_last_bet(float bet)
    {
        float old_bet = m_last_bet;
        m_last_bet = bet;
        // The event is null while it has no subscribers, hence the check.
        if (onPlayerBetChanged != null)
            onPlayerBetChanged(old_bet, bet);
    }

    public int get_last_bet_lines() { return m_last_bet_lines; }
    /// <summary>
    /// No range check here; Program keeps the value between 1 and 5.
    /// </summary>
    public void set_last_bet_lines(int lines)
    {
        m_last_bet_lines = lines;
        if (onLinesCountUpdated != null)
            onLinesCountUpdated(lines);
    }

    public int get_level() { return m_level; }
    /// <summary>
    /// Increments first and returns the new level: 1 becomes 2 and 2 is returned.
    /// </summary>
    public int update_level() { return ++m_level; }

    public float get_experience() { return m_experience; }
    public void update_experience(float delta) { m_experience += delta; }

    public int num_bets() { return m_num_bets; }
    public void update_num_bets(int delta) { m_num_bets += delta; }

    public void update_total_bets(float delta) { m_total_bets += delta; }
    public void update_total_wins(float delta) { m_total_wins += delta; }

    public int get_free_spins_count() { return m_free_spins_count; }
    public void set_free_spins_count(int count) { m_free_spins_count = count; }
    public int get_free_spins_multiple() { return m_free_spins_multiple; }

    public int get_boost_counter() { return m_boost_counter; }
    public void set_boost_counter(int counter) { m_boost_counter = counter; }

    public int play_times() { return m_play_times; }
    public DateTime get_first_time_enter() { return m_first_time_enter; }
}
