using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Core;
using Et.Im;
using Et.Model;

namespace Quickstart
{
    /// <summary>
    /// Quickstart.exe BALANCE_HOST BALANCE_PORT APPKEY SECRET: finds the API server through the
    /// balance server, then registers two users, adds a buddy, lists buddies, creates a group and
    /// publishes a message to it, printing each answer.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string appkey = args[2];
            string secretkey = args[3];
            EtConfig config = new EtConfig(appkey, secretkey, args[0], int.Parse(args[1]), "alice");
            EtHttpContext context = new EtHttpContext(config);
            Console.WriteLine("server: {0}", context.serveradd);

            Print("regist", context.Regist(appkey, secretkey, new List<UserInfo> { new UserInfo("alice"), new UserInfo("bob") }));
            Print("add buddy", context.AddBuddy(appkey, secretkey, "alice", "bob"));
            Print("buddies", context.GetBuddys(appkey, secretkey, "alice"));
            string group = context.CreateGroup(appkey, secretkey, "alice", "friends", new List<string> { "bob" });
            Print("create group", group);
            string topic = Regex.Match(group, "\"topic\":\"([^\"]*)\"").Groups[1].Value;
            List<PublishData> messages = new List<PublishData> { new PublishData { Topic = topic, Message = "hello", Subject = "greeting", Role = "user" } };
            Print("publish", context.PublishMessage(appkey, secretkey, messages));
        }

        static void Print(string step, string answer)
        {
            Console.WriteLine("{0}: {1}", step, answer);
        }
    }
}
