using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Distributes debug messages to various debug channels.
/// </summary>
public static class DebugEx
{
    //------------------------------
    // Constants
    //------------------------------

    /// <summary>
    /// Debug prefix bit of text.
    /// </summary>
    private const string DEBUG_PREFIX = "$$$$$$$$ ";

    /// <summary>
    /// Enabled channels.
    /// </summary>
    private static Channel enabledFlags = Channel.NotificationManager | Channel.Errors;

    //------------------------------
    // Methods
    //------------------------------

    /// <summary>
    /// Prints debug output.
    /// </summary>
    /// <param name="channel">The channel the debug output should be 
    /// categorized and optionally filter by.</param>
    /// <param name="debugString">The debug message or string to be written 
    /// to the debug stream.</param>
    public static void Print(Channel channel, string debugString)
    {
        if (Debug.isDebugBuild == false)
        {
            return;
        }

        // A message prints if any of its channel bits is also set in enabledFlags, so a combined
        // channel value needs only one enabled bit.
        if ((channel & enabledFlags) != 0)
        {
            if (debugString == null)
            {
                // A null message logs the bare prefix.
                debugString = "";
            }

            Debug.Log(DEBUG_PREFIX + debugString);
        }
    }

    /// <summary>
    /// Assert the specified condition if true, otherwise break a debug 
    /// breakpoint. Because, who really has time to sprinkle in all 
    /// those "if (condition == false) Debug.DebugBreak()" things
    /// in their code -- not me, so let's just use this
    /// </summary>
    /// <param name="condition">if set to <c>true</c> [condition].</param>
    /// <param name="message"> message </param>
    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool condition, string message = "")
    {
        // Outside the editor the Conditional attribute removes calls to Assert, including
        // evaluation of their arguments.
        if (condition == false)
        {
            Debug.LogError("Assert Failed: " + message);
            // Play pauses instead of stopping, so the caller's code keeps running after a failed
            // assert.
            Debug.Break();
        }
    }
}
