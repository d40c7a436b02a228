// Stand-in for the Facebook SDK for Unity (Facebook.Unity): there is no Facebook app or network
// here, so FB keeps whether it was initialized and writes what it was asked to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IShareResult : IResult
    {
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Console.WriteLine("FB: Init");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Console.WriteLine("FB: ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Console.WriteLine("FB: LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : string.Empty)
                + (parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)))));
        }

        // Answers as if the user posted the link.
        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Console.WriteLine("FB: FeedShare " + link + " \"" + linkName + "\" \"" + linkCaption + "\" \"" + linkDescription + "\"");
            if (callback != null)
            {
                // The callback gets a result whose Error is null and Cancelled is false every
                // time; with the SDK the user can cancel the share or it can fail.
                callback(new ShareResult());
            }
        }

        private sealed class ShareResult : IShareResult
        {
            public string Error
            {
                get { return null; }
            }

            public bool Cancelled
            {
                get { return false; }
            }
        }
    }
}
