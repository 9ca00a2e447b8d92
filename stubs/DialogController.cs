// Stand-in for the store-rating dialog plugin: it prints the store id it would open the rating for.
using System;

public static class DialogController
{
    public static void ShowPingLun(string appId, Action callBack)
    {
        Console.WriteLine("DialogController.ShowPingLun(" + appId + ")");
    }
}
