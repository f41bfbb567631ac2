/*
 * Lists the logging actions a sequencer can request through LogDataOnOffEventArgs.
 */
namespace SequencerPluginContracts
{

    public enum LoggingCommand
    {
        clearLog,
        startLogging,
        stopLogging,
        pauseLogging
    };

}
