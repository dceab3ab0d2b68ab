public static class GameData
{
    public static float experience_for_levelup(int level)
    {
        return 100 * level;
    }

    public static float min_bet(int level)
    {
        return level;
    }
}

public class GameConfData
{
    public static readonly GameConfData Instance = new GameConfData();

    // sound clips of the feedback label, also shown as its text
    public string[] m_FeedbacksArray = { "nice_win", "great_win", "super_win" };
}
