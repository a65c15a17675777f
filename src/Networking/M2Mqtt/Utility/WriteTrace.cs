using System;


namespace Et.Networking.M2Mqtt.Utility
{
    /// <summary>
    /// Delegate for Logging/Paint methods invocations
    /// </summary>
    /// <param name="format">Format string for data</param>
    /// <param name="args">Arguments</param>
    public delegate void WriteTrace(string format, params object[] args);
}
