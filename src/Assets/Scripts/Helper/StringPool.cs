/*
 * Caches formatted number strings per integer, so repeated labels reuse one string instead of
 * formatting again. Each of the three formats has its own dictionary, which grows with every new
 * value until Reset clears all three.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Helper
{
    public static class StringPool
    {
        static readonly Dictionary<int, string> scoreNumberPool = new Dictionary<int, string>();
        static readonly Dictionary<int, string> timeNumberPool = new Dictionary<int, string>();
        static readonly Dictionary<int, string> simpleNumberPool = new Dictionary<int, string>();

        public static string GetScoreNumber(int i)
        {
            string s;
            if (scoreNumberPool.TryGetValue(i, out s))
                return s;
            // The score form has a leading plus sign: 50 gives "+50".
            scoreNumberPool.Add(i, s = string.Format("+{0}", i));
            return s;
        }

        public static string GetTimeNumber(int seconds)
        {
            string s;
            if (timeNumberPool.TryGetValue(seconds, out s))
                return s;
            // Minutes and seconds, each zero-padded to two digits: 75 gives "01:15" and 3600 gives
            // "60:00".
            timeNumberPool.Add(seconds, s = string.Format("{0,2:d2}:{1,2:d2}", seconds/60, seconds%60));
            return s;
        }

        public static string GetSimpleNumber(int i)
        {
            string s;
            if (simpleNumberPool.TryGetValue(i, out s))
                return s;
            simpleNumberPool.Add(i, s = string.Format("{0}", i));
            return s;
        }

        public static void Reset()
        {
            scoreNumberPool.Clear();
            timeNumberPool.Clear();
            simpleNumberPool.Clear();
        }
    }
}
