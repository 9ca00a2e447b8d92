// Stand-in for the game's Android activity, whose Java half shows the ads and is not in this project:
// AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").
// Each call is printed; a rewarded video is answered the way the Java side does, by SendMessage to
// the GameObject "CSJAdController".
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>
        /// No video can be shown here, so the answer is DoNoRewardVideoAd; only a test's own call sets
        /// DoRewardVerify or DoNotRewardVerify.
        /// </summary>
        public static string rewardVideoAnswer = "DoNoRewardVideoAd";

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("activity." + methodName + "(" + string.Join(", ", args) + ")");
            if (methodName == "ShowRewardVideoAd")
            {
                GameObject.Find("CSJAdController").SendMessage(rewardVideoAnswer);
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
        {
            return new T();
        }
    }
}
