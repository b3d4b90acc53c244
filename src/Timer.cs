/*
 * Measures named intervals against real time since startup, which ignores time scale. Start
 * records a start time unless that name is already running; End logs and returns the elapsed
 * milliseconds and drops the entry, or returns an empty string for an unknown name; Remove drops
 * an entry without logging.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Timer
{
    public class OneTime
    {
        public string name;
        public float startTime;
        public float endTime;
    }

    static List<OneTime> arrTimes = new List<OneTime>();

    public static void Start(string name)
    {
        // A second Start for a running name is ignored and the first start time is kept: starting
        // at 1.0 s and again at 1.5 s, then ending at 2.0 s, gives 1000ms.
        OneTime otNew = Get(name);
        if(otNew != null)
            return;

        otNew = new OneTime();
        otNew.name = name;
        otNew.startTime = Time.realtimeSinceStartup;
        otNew.endTime = otNew.startTime;
        
        arrTimes.Add(otNew);
    }

    public static string End(string name)
    {
        string sText = string.Empty;
        OneTime otOriginal = Get(name);
        if (otOriginal != null)
        {
            otOriginal.endTime = Time.realtimeSinceStartup;

            float fResult = (otOriginal.endTime - otOriginal.startTime) * 1000.0f;
            sText = "TIMER : " + name + " " + fResult + "ms";
            Debug.Log(sText);

            arrTimes.Remove(otOriginal);
        }
        return sText;
    }

    public static OneTime Get(string name)
    {
        for(int i = 0; i < arrTimes.Count; i ++)
        {
            OneTime otOriginal = arrTimes[i];
            if(otOriginal.name.Equals(name))
            {
                return otOriginal;
            }
        }

        return null;
    }

    public static void Remove(string name)
    {
        for(int i = 0; i < arrTimes.Count; i ++)
        {
            OneTime otOriginal = arrTimes[i];
            if(otOriginal.name.Equals(name))
            {
                arrTimes.RemoveAt(i);
                return;
            }
        }
    }
}
