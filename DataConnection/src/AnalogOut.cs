/*
 * Converts a percentage into a voltage between the minimum and maximum held in the application
 * settings, and that voltage into an unsigned integer output value. Both properties read and write
 * those settings directly.
 */
namespace DataConnection
{
    public static class AnalogOut
    {
        public static double minVoltage {
            get
            {
                return Settings.Properties.Settings.Default.analogMinVoltage;
            }
            set
            {
                Settings.Properties.Settings.Default.analogMinVoltage = value;
            }
        }

        public static double maxVoltage
        {
            get
            {
                return Settings.Properties.Settings.Default.analogMaxVoltage;
            }
            set
            {
                Settings.Properties.Settings.Default.analogMaxVoltage = value;
            }
        }

        public static double GetAnalogVoltage(double percentage)
        {
            return (maxVoltage - minVoltage) * percentage / 100 + minVoltage;
        }

        public static ushort GetDACVal(double percentage)
        {
            // The cast truncates toward zero: 2.5 V gives 2.5 × 216 / 5 = 108.
            return (ushort)(GetAnalogVoltage(percentage) * 216 / 5);
        }
    }
}
