/// <summary>
/// While buttons_locked is set, the spin button ignores clicks.
/// </summary>
public class ScreenSlots
{
    public static bool buttons_locked = false;

    public static void LockAllButtons()
    {
        buttons_locked = true;
    }

    public static void UnlockAllButtons()
    {
        buttons_locked = false;
    }
}
