using UnityEngine;

/// <summary>
/// Writes log lines prefixed with the type name of the object that logs them.
/// </summary>
public static class Logger
{
    public static void Log(object context, string message) => Debug.Log(Format(context, message));

    public static void LogWarning(object context, string message) => Debug.LogWarning(Format(context, message));

    public static void LogError(object context, string message) => Debug.LogError(Format(context, message));

    private static string Format(object context, string message) => $"[{context.GetType().Name}] {message}";
}
