using System;

namespace SequencerPluginContracts
{
    /// <summary>
    /// Carries the new on/off state when a plug-in raises onStatusChange; a public field, so
    /// receivers read it directly.
    /// </summary>
    public class SequencerEnableChangeEventArgs : EventArgs
    {
        public bool sequencerEnabled;   // Note: This object will be used by other DLLs for communication, 
    }

    public class LogDataOnOffEventArgs : EventArgs
    {
        public LoggingCommand loggingCommand;
    }
}
