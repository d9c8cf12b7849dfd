/*
 * Holds the push-pull train pairs listed in the application settings, one PushPullTrain per
 * configured string, in a single instance created on the first lookup. A lookup compares kind and
 * number without regard to case, first against the first part of each pair. Only when no first
 * part matches does it try the second parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZusiOSBridge
{
    class PushPullTrains
    {
        private static PushPullTrains __instance = null;
        private PushPullTrains()
        {
            foreach (String set in Properties.Settings.Default.PushPullTrains)
            {
                _items.Add(new PushPullTrain(set));
            }
        }
        private static PushPullTrains GetInstance()
        {
            if (__instance == null)
            {
                __instance = new PushPullTrains();
            }
            return __instance;
        }
        private List<PushPullTrain> _items = new List<PushPullTrain>();
        private PushPullTrain Find_impl(String kind, String number, out int index)
        {
            // index reports which part matched: 1 for the first, 2 for the second, and 0 with a
            // null result when none does. The first matching entry in settings order wins.
            index = 1;
            PushPullTrain item = _items.FirstOrDefault(t => String.Compare(t.FirstKind, kind, true) == 0 && String.Compare(t.FirstNumber, number, true) == 0);
            if (item == null)
            {
                index = 2;
                item = _items.FirstOrDefault(t => String.Compare(t.SecondKind, kind, true) == 0 && String.Compare(t.SecondNumber, number, true) == 0);
            }
            if (item == null)
            {
                index = 0;
            }
            return item;
        }
        private int IsPushPullTrain_impl(String kind, String number)
        {
            int index;
            Find_impl(kind, number, out index);
            return index;
        }
        public static PushPullTrain Find(String kind, String number, out int index)
        {
            return PushPullTrains.GetInstance().Find_impl(kind, number, out index);
        }
        public static int IsPushPullTrain(String kind, String number)
        {
            return GetInstance().IsPushPullTrain_impl(kind, number);
        }
    }
}
