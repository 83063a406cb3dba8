// Stand-in for the Android device: starts the app on the stand-in Android system, prints its
// screen and what the device reports (toasts, notifications, alarms, emails, sounds, intents
// opened outside the app), and reads the user's commands.
using System;
using System.Globalization;
using System.Threading;
using StandIn;

namespace StandIn.DeviceProgram
{
    public static class Program
    {
        const string Usage = @"commands:
  tap ID [N]            tap the N-th shown view with that id (a list: tap LISTID ROW; a drawer item: tap ITEM-ID)
  type ID|dialog TEXT   type into a field, or into the open dialog's field
  seek ID N             move a slider to N
  key back|home|volume_up|volume_down   (home leaves the app)
  return                come back to the app after it left (home, or a screen opened outside it)
  menu ITEM-ID|home     choose an options menu item, or the action bar's Up
  dialog BUTTON-TEXT    press a button of the open dialog
  notification N        open notification N
  alarms                fire the pending alarms
  set mic|location|gps|model|manufacturer|permission|activity|playservices|volume VALUE
  wait SECONDS          let time pass
  screen                print the screen again
  quit";

        public static int Main(string[] args)
        {
            Device.Reported += (kind, text) => Console.WriteLine("* " + kind + ": " + text);
            Host.Launch(typeof(SoundCheckMono.AndroidApp.GlobalApplication).Assembly);
            Console.Write(Ui.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (line == "quit")
                    break;
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e is AggregateException a ? a.InnerException.Message : e.Message));
                }
                Console.Write(Ui.Screen());
            }
            return 0;
        }

        static void Run(string line)
        {
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException(Usage);
            int Number(int i) => int.Parse(Arg(i), CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "tap": Ui.Tap(Arg(1), words.Length > 2 ? Number(2) : 1); break;
                case "type": Ui.Type(Arg(1), line.Split(' ', 3)[2]); break;
                case "seek": Ui.Seek(Arg(1), Number(2)); break;
                case "key": Ui.Key(Arg(1)); break;
                case "menu": Ui.Menu(Arg(1)); break;
                case "dialog": Ui.Dialog(line.Substring("dialog ".Length)); break;
                case "notification": Ui.Notification(Number(1)); break;
                case "alarms": Ui.Alarms(); break;
                case "return": Ui.Return(); break;
                case "set": Device.Set(Arg(1), line.Split(' ', 3)[2]); break;
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(Arg(1), CultureInfo.InvariantCulture))); break;
                case "screen": break;
                default: Console.WriteLine(Usage); break;
            }
        }
    }
}
