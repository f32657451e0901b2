/*
 * Forwards log messages to Unity's console only while the static isDebugging flag is set, which
 * starts false.
 */
using UnityEngine;

public static class DebugUtil {
    public static bool isDebugging = false;

    public static void Log(string debugText)
    {
        if (isDebugging)
            Debug.Log(debugText);
    }

    public static void Log(object debugObject)
    {
        if (isDebugging)
            Debug.Log(debugObject);
    }
}
