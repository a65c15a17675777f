namespace Et.Networking.M2Mqtt.Utility
{
    /// <summary>
    /// Tracing level
    /// </summary>
    public enum TraceLevel
    {
        /// <summary>
        /// Only error traces
        /// </summary>
        Error = 1,
        /// <summary>
        /// Only information and error traces
        /// </summary>
        Warning = 2,
        /// <summary>
        /// Only information and error traces
        /// </summary>
        Information = 4,
        /// <summary>
        /// All traces
        /// </summary>
        Verbose = Error | Warning | Information | 8,
        /// <summary>
        /// Frame traces
        /// </summary>
        Frame = 16,
        /// <summary>
        /// List of queued messages
        /// </summary>
        Queuing = 32
    }
}
