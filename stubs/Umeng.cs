// Stand-in for the Umeng analytics plugin: each call prints what it was given.
using System;

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Console.WriteLine("Umeng.StartWithAppKeyAndChannelId(" + appKey + ", " + channelId + ")");
        }

        public static void Event(string eventId)
        {
            Console.WriteLine("Umeng.Event(" + eventId + ")");
        }
    }
}
