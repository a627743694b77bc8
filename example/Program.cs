// The host's part: starts the game at scene 0 and reads typed commands from stdin (see README).
using System;
using System.Globalization;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The save folder is the first argument, else GAME_DATA_PATH; when both are missing it
            // stays null and Host.Start picks a temp folder.
            string dataPath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            // RealTime makes Host.Wait sleep whenever game time runs ahead of the wall clock, and
            // the tick-count seed gives each run different random draws.
            Host.RealTime = true;
            Host.Seed = Environment.TickCount;
            Host.Start(dataPath);
            string line;
            // QuitRequested is checked before each read, so a quit the game asks for ends the loop
            // without waiting for another typed line.
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // At most two parts, the command and the rest: "choose potionPanelPositionDropdown
                // Right" gives "choose" and "potionPanelPositionDropdown Right"; a blank line
                // gives none.
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                string arg = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "wait":
                        // A bare "wait" steps one second; invariant culture makes "0.5" parse in
                        // any locale, and a bad number leaves the switch without stepping.
                        float seconds = 1f;
                        if (arg.Length > 0 && !float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                        {
                            Console.WriteLine($"> '{arg}' is not a number of seconds");
                            break;
                        }
                        Host.Wait(seconds);
                        break;
                    case "press":
                        Host.Press(arg);
                        break;
                    case "release":
                        Host.Release(arg);
                        break;
                    case "tap":
                        // Host.Wait steps at least one frame here, so the game sees the key down
                        // before it is released.
                        Host.Press(arg);
                        Host.Wait(0.1f);
                        Host.Release(arg);
                        break;
                    case "click":
                        if (!Host.Click(arg))
                        {
                            Console.WriteLine($"> no button '{arg}' on the screen");
                        }
                        break;
                    case "item":
                        // A word that is not a number and an empty or hidden slot get the same
                        // message.
                        if (!int.TryParse(arg, out int slot) || !Host.TapItem(slot))
                        {
                            Console.WriteLine($"> no item in inventory slot '{arg}' on the screen");
                        }
                        break;
                    case "drag":
                        // Exactly two slot numbers: "drag 5 0" drops the first bag item on the
                        // character's first slot.
                        string[] slots = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (slots.Length != 2 || !int.TryParse(slots[0], out int from) || !int.TryParse(slots[1], out int to) || !Host.DragItem(from, to))
                        {
                            Console.WriteLine($"> no item to drag from '{arg}' on the screen");
                        }
                        break;
                    case "choose":
                        // The dropdown's name comes first; the rest, spaces included, is the
                        // option's text or number.
                        string[] choice = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                        if (choice.Length != 2 || !Host.Choose(choice[0], choice[1]))
                        {
                            Console.WriteLine($"> no option '{arg}' on the screen");
                        }
                        break;
                    case "touch":
                        string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                            || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                        {
                            Console.WriteLine($"> no screen point '{arg}': touch X Y");
                            break;
                        }
                        ScreenTap.At(new UnityEngine.Vector2(x, y));
                        break;
                    case "show":
                        Console.WriteLine(Host.Show());
                        break;
                    case "quit":
                        Host.Quit();
                        // Returns at once, so the Quit after the loop does not run a second time.
                        return 0;
                    default:
                        Console.WriteLine("> commands: wait SECONDS | press KEY | release KEY | tap KEY | touch X Y | click NAME | item SLOT | drag SLOT SLOT | choose DROPDOWN OPTION | show | quit");
                        break;
                }
            }
            // Reached when stdin closes or the game has requested quitting.
            Host.Quit();
            return 0;
        }
    }
}
