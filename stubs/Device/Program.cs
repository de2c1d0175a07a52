// Stand-in for the phone: the console that runs the app on a Phone and reads the user's commands (see Phone.Run).
using System.Reflection;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "device-data", appName = "EventApp";
            bool online = true;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        data = args[++i];
                        break;
                    case "--app" when i + 1 < args.Length:
                        appName = args[++i];
                        break;
                    case "--offline":
                        online = false;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Device [--data DIR] [--app NAME|PATH.dll] [--offline]");
                        return 2;
                }
            }
            var app = appName.EndsWith(".dll") ? Assembly.LoadFrom(Path.GetFullPath(appName)) : Assembly.Load(appName);
            // The app's own console output goes to the error stream; the screen goes to standard output.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            var phone = new Phone(app, data, online);
            screen.WriteLine(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                if (line == "restart")
                {
                    // The app is closed and started again on the same data: a second start of an
                    // installed app, in a new process, so without the databases it had open.
                    phone.Dispose();
                    RenleDex.Standard.DB.RenleDexSQLClient.Dispose();
                    EventApp.Core.HelperClasses.SQLClient.DisposeSQLClient(true);
                    EventApp.Core.HelperClasses.ChatSQLClient.DisposeSQLClient(true);
                    EventApp.Core.HelperClasses.APIClient.DisposeInstance();
                    phone = new Phone(app, data, online);
                    screen.WriteLine(phone.Start());
                    continue;
                }
                if (Console.IsInputRedirected)
                {
                    screen.WriteLine("> " + line);
                }
                screen.WriteLine(phone.Run(line));
            }
            phone.Dispose();
            return 0;
        }
    }
}
