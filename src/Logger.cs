using UnityEngine;

/// <summary>
/// Holds no fields, so instances carry no state between calls.
/// </summary>
public class Logger {

    public Logger () {

	}

    public static void LogMessage(string message)
    {
    }
}
