/// <summary>
/// Holds the one shared Player and draws one of the three bonus games evenly.
/// </summary>
public class World
{
    public enum EBonus { wheel, coins, free_spins }

    public static Player player = new Player();

    public static EBonus GetRandomGame()
    {
        return (EBonus)UnityEngine.Random.Range(0, 3);
    }
}
