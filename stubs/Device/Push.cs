// Stand-in for the phone's push service (Firebase Cloud Messaging): on the app's first start on a device it gives the app
// its push token; `push key=value ...` delivers a data message to the app as the push service would.
using System.Text.RegularExpressions;
using AndroidStub;

namespace Device
{
    public sealed partial class Phone
    {
        string PushTokenFile => Path.Combine(DataDir, "push-token");

        /// <summary>The device's push token, made on the app's first start; the app's messaging service is told of it then.</summary>
        void GivePushToken()
        {
            if (File.Exists(PushTokenFile))
            {
                return;
            }
            var token = "fcm-" + Guid.NewGuid().ToString("N")[..20];
            File.WriteAllText(PushTokenFile, token);
            Host.NewPushToken(token);
        }

        /// <summary>
        /// A data message: "key=value" pairs, a value running to the next " key=" (e.g.
        /// <c>instanceid=302 item_id=4 message=A new poll is open</c>).
        /// </summary>
        static string Push(string pairs)
        {
            var data = Regex.Matches(pairs ?? "", @"(\w+)=(.*?)(?=\s+\w+=|\s*$)").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            if (data.Count == 0)
            {
                return "push key=value ... (message=, instanceid=, instancename=, item_id=, type=chat, cid=, messageid=, applicationid=)";
            }
            return Host.DeliverPush(data);
        }
    }
}
