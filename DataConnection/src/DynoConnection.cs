namespace DataConnection
{
    /// <summary>
    /// The dyno data received event handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The argument.</param>
    public delegate void DynoDataReceivedEventHandler(object sender, OnDataReceivedEventArgs e);

    /// <summary>
    /// The dyno box data received event handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The argument.</param>
    public delegate void DynoBoxDataReceivedEventHandler(object sender, OnBoxDataReceivedEventArgs e);

    /// <summary>
    /// The OBD data received event handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The argument.</param>
    public delegate void OBDDataReceivedEventHandler(object sender, OnOBDDataReceivedEventArgs e);

    /// <summary>
    /// The dyno connection changed event handler, fires when toggling the connection only.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The argument.</param>
    public delegate void DynoConnectionChangedEventHandler(object sender, OnDynoConnectionChangeEventArgs e);

    /// <summary>
    /// The dyno logging state of the software.
    /// </summary>
    public enum loggingStates { idle, qualified, loggingDelay, logging, retardationLogging, loggingDone };
}
