// Does the Silverlight plug-in's part: starts App through the stand-in, then plays the mouse commands read
// from standard input, one a line: move X Y, click X Y, wait SECONDS, screen.
using System;
using System.Globalization;
using Silverlight;
using SilverCircus;

Plugin.Start<App>();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    double Number(int index) => double.Parse(words[index], CultureInfo.InvariantCulture);
    switch (words[0])
    {
        case "move":
            Plugin.Move(Number(1), Number(2));
            break;
        case "click":
            Plugin.Press(Number(1), Number(2));
            Plugin.Release(Number(1), Number(2));
            break;
        case "wait":
            Plugin.Run(TimeSpan.FromSeconds(Number(1)));
            break;
        case "screen":
            Console.WriteLine(Plugin.Screen());
            break;
        default:
            Console.Error.WriteLine("unknown command: " + line);
            break;
    }
}
Console.WriteLine(Plugin.Screen());
Plugin.Exit();
