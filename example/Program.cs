/*
 * BuildScene gives the slot controller what its scripts look up: one atlas of bare sprite names
 * shared by all four atlas fields, and a Slot object with a panel whose children are a lines
 * manager, a hidden feedback label and the spin button. Main listens for wins, runs a first frame,
 * then handles one console line at a time until input ends. Each known command is followed by a
 * printout of coins, free spins, level, each reel's sprites, the window and the feedback.
 * Simulated time passes only through Run.
 */
using System;
using System.Globalization;
using UnityEngine;

// Plays Unity's part: builds the reels scene, runs its frames and clicks as the typed commands say.
public static class Program
{
    public const float Frame = 0.05f;
    public static UISpinButton SpinButton;
    const string Usage = "commands: spin, stop, wait S, auto on|off, lines N, bet X, close";

    public static UISlotController BuildScene()
    {
        // blank art: only the names of the sprites that the scripts ask for
        UIAtlas atlas = new UIAtlas();
        // A separate SlotModel is built here only to list the marks' sprite names, which its
        // constructor forms as mark_ plus the mark name.
        foreach (MarkInfo mark in new SlotModel().marks_info.Values)
            atlas.spriteList.Add(mark.spriteName);
        // Names that no mark carries: line_1 to line_5 match LineInfo's line_ plus id, and bonus_1
        // and bonus_2 are the only names that start with bonus_, the prefix in the bonus mark's
        // animation info.
        atlas.spriteList.AddRange(new[] { "mark_wild_x5", "mark_wild_x10", "mark_bonus_on", "bonus_1", "bonus_2",
            "line_1", "line_2", "line_3", "line_4", "line_5" });

        GameObject slot = new GameObject("Slot");
        slot.AddComponent<UIPanel>();
        UISlotController controller = slot.AddComponent<UISlotController>();
        controller.InterfaceAtlas = controller.marksAtlas = controller.blurMarksAtlas = controller.bonusAtlas = atlas;
        controller.barabansClipName = "reels";
        controller.m_lines_manager = AddChild(slot, "Lines").AddComponent<UILinesManager>();
        controller.feedbackLabel = AddChild(slot, "Feedback").AddComponent<UILabel>();
        controller.feedbackLabel.gameObject.SetActive(false);
        SpinButton = AddChild(slot, "SpinButton").AddComponent<UISpinButton>();
        return controller;
    }

    static GameObject AddChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public static void Run(float seconds)
    {
        // The span is rounded to whole frames: 0.3 s gives 6 ticks of 0.05 s, while a span under
        // half a frame, or a negative one, gives none.
        for (int i = (int)Math.Round(seconds / Frame); i > 0; i--)
            Engine.Tick(Frame);
    }

    static void Main()
    {
        UISlotController controller = BuildScene();
        UISlotController.OnWinEvent += info => Console.WriteLine("won " + info.coins + " coins");
        // One frame first, so each behaviour's Start has run before the first command.
        Run(Frame);
        Console.WriteLine(Usage);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            string arg = words.Length > 1 ? words[1] : "";
            float number;
            // With no second word, or one that is not a number, is_number is false and number is
            // 0, so wait without a number runs no frames.
            bool is_number = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            switch (words[0])
            {
                case "spin":
                case "stop":
                    // Spin and stop send the same click; the button itself chooses by whether the
                    // reels are playing.
                    SpinButton.gameObject.SendMessage("OnClick");
                    Run(0.3f);
                    break;
                case "wait":
                    Run(number);
                    break;
                case "auto":
                    UISpinButton.AutoMode = arg == "on";
                    break;
                case "lines":
                    if (is_number && number >= 1 && number <= 5 && number == (int)number)
                        World.player.set_last_bet_lines((int)number);
                    else
                        Console.WriteLine("lines: 1 to 5");
                    break;
                case "bet":
                    if (is_number)
                        World.player.set_last_bet(number);
                    else
                        Console.WriteLine("bet: a number");
                    break;
                case "close":
                    WindowManager.close_window();
                    break;
                default:
                    Console.WriteLine(Usage);
                    // Unknown commands print the usage and skip the state printout.
                    continue;
            }
            PrintState(controller);
        }
    }

    static void PrintState(UISlotController controller)
    {
        Player player = World.player;
        Console.WriteLine("coins " + player.get_monets() + ", free spins " + player.get_free_spins_count()
            + ", level " + player.get_level() + ", experience " + player.get_experience());
        foreach (UIBaraban baraban in controller.barabans)
            Console.WriteLine("reel " + baraban.id + ": "
                + string.Join(" ", baraban.GetSpritesResult().ConvertAll(sprite => sprite.spriteName)));
        Console.WriteLine("window: " + (WindowManager.current_window?.ToString() ?? "none") + ", feedback: "
            + (controller.feedbackLabel.gameObject.activeSelf ? controller.feedbackLabel.text : "none"));
    }
}
