// The phone host program (not a stand-in for any product code): starts the app on the phone (PhoneHost) and
// is its screen, printing what is shown after each command read from standard input (or from a script file).
//
//   dotnet run --project stubs/Phone -- [--data <dir>] [--printer 127.0.0.1] [--servers http://127.0.0.1:8080] [--script <file>]
//       [--locale en-US] [--tablet]
// --data: the phone's storage (default ~/phone-data; the app's log goes to <data>/logcat.txt); --locale: the phone's
// language and region; --tablet: a tablet's screen (1600 x 2560 px, 800 dp wide) in place of the phone's. Exceptions that escape the app are shown as "error:" lines and written in full to stderr.
//
// Commands, one a line ('#' starts a comment line):
//   tap <AutomationId or text>     what a finger there touches: buttons, tap gestures, list items (select),
//                                  switches (toggle), dialog buttons; also by the listed kind ("tap Item 3")
//   type <AutomationId> <text>     into an entry, editor, search bar (a picker: chooses that item; a slider:
//                                  moves to that number, "type Slider 3" for the first one); a target
//                                  with spaces (a placeholder) is quoted: type "Printer ID" ABC123
//   drag <target> x,y x,y ...      a finger drawn over the element (a paint layer: "drag SkiaPaintView 0.2,0.5
//                                  0.8,0.5"); the points are fractions of its width and height
//   back                           the Back key
//   wait <seconds>                 lets the app run on
//   share <picture file>           another app shares the picture with the app (ACTION_SEND)
//   camera <picture file>          the camera sees the picture (the barcode scanner on the screen decodes it)
//   push <web address>             a push message carrying OpenExternalBrowserURL arrives through Firebase
//                                  and its notification is tapped
//   launch                         the app's icon on the launcher is tapped
//   open <url>                     the browser opens a link of the app (canonicspl://... sign-in callback)
//   install <package id>           another app is installed on the phone for this run (the companion printing
//                                  app jp.co.selnevel.bsd.ad.pixmaprint, which the "CP" printer type prints through)
//   screen                         prints the screen again
//   quit
using System;
using System.IO;
using System.Text;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "phone-data");
            string printer = null;
            string servers = null;
            string script = null;
            string locale = "en-US";
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = value; i++; break;
                    case "--printer": printer = value; i++; break;
                    case "--servers": servers = value; i++; break;
                    case "--script": script = value; i++; break;
                    case "--locale": locale = value; i++; break;
                    case "--tablet":
                        Android.StubHost.ScreenWidthPixels = 1600;
                        Android.StubHost.ScreenHeightPixels = 2560;
                        Android.StubHost.Density = 2f;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Phone [--data <dir>] [--printer <address>] [--servers <http://host:port>] [--script <file>] [--locale en-US] [--tablet]");
                        return 2;
                }
            }
            Console.OutputEncoding = Encoding.UTF8;
            PhoneHost.SetAddresses(printer, servers);
            var phone = new PhoneHost();
            phone.Start(data, locale);
            Console.WriteLine(phone.Screen());
            var failed = false;
            using (var input = script == null ? Console.In : new StreamReader(script))
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (script != null)
                    {
                        Console.WriteLine("> " + line);
                    }
                    if (line == "quit")
                    {
                        break;
                    }
                    try
                    {
                        Console.WriteLine(phone.Run(line));
                    }
                    catch (Exception e) when (e is PhoneException || e is IOException || e is UnauthorizedAccessException)
                    {
                        failed = true;
                        Console.WriteLine("! " + e.Message);
                        Console.WriteLine();
                    }
                }
            }
            return failed && script != null ? 1 : 0;
        }
    }
}
