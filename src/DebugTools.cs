/*
 * Wraps Unity's Debug logging so that every call does nothing outside debug builds. The log
 * helpers prefix the message with its level, and Assert pauses the editor with Debug.Break instead
 * of throwing.
 */
using UnityEngine;

public class DebugTools
{
    public static void Assert(bool bCondition)
    {
        if (Debug.isDebugBuild && !bCondition)
        {
            //we break instead of assert here. This way the full callstack is logged
            Debug.Break();
        }
    }

    public static void Assert(bool bCondition, string sLog)
    {
        if (Debug.isDebugBuild && !bCondition)
        {
            Debug.LogError(sLog);
            // Calls the one-argument overload, which sees the same false condition and breaks.
            Assert(bCondition);
        }
    }

    public static void LogError(string sLog)
    {
        if (Debug.isDebugBuild)
            Debug.LogError("ERROR: " + sLog);
    }

    public static void LogInfo(string sLog)
    {
        if (Debug.isDebugBuild)
            Debug.Log("INFO: " + sLog);
    }

    public static void LogWarning(string sLog)
    {
        if (Debug.isDebugBuild)
            Debug.LogWarning("WARNING: " + sLog);
    }
}
