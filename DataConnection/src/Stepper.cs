namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class with parameters and methods linked to the stepper motor that controls the needle valve.
    /// </summary>
    public static class Stepper
    {
        /// <summary>
        /// Counter clock in ticks per second. getStepperPeriod divides it by maxStepperFreq, so
        /// 1000 steps per second gives a 100-tick period.
        /// </summary>
        private static uint stepperCounterFrequency = 100000;

        /// <summary>
        /// Gets or sets total need valve range in steps.
        /// </summary>
        public static uint totalSteps
        {
            get { return Settings.Default.totalSteps; }
            set { Settings.Default.totalSteps = value; }
        }

        /// <summary>
        /// Gets or sets maximun stepper motor frequency per second.
        /// </summary>
        public static uint maxStepperFreq
        {
            get { return Settings.Default.maxStepperFreq; }
            set { Settings.Default.maxStepperFreq = value; }
        }

        /// <summary>
        /// Gets or sets maximum stepper motor acceleration in steps/sec.
        /// </summary>
        public static uint maxStepperAccl
        {
            get { return Settings.Default.maxStepperAccl; }
            set { Settings.Default.maxStepperAccl = value; }
        }

        /// <summary>
        /// Gets the stepper motor period, based on the counter frequency and the maximum stepper frequency.
        /// </summary>
        /// <returns>Period in counter ticks.</returns>
        public static uint getStepperPeriod()
        {
            // A zero maximum frequency returns a zero period instead of dividing by zero. The
            // integer division truncates, so 30000 gives 3, not 3.33.
            if (maxStepperFreq != 0)
                return stepperCounterFrequency / maxStepperFreq;

            return 0;
        }

        /// <summary>
        /// Gets the valve target position in steps.
        /// </summary>
        /// <param name="percentage">Desired valve position in percentage.</param>
        /// <returns>Desired valve position in steps.</returns>
        public static uint getAbsolutePos(double percentage)
        {
            // The cast truncates: 37.5% of 2000 steps gives 750, and 33.33% of 1000 steps gives
            // 333.
            return (uint)(totalSteps * (percentage / 100.0));
        }

        /// <summary>
        /// Gets the valve position in percentage.
        /// </summary>
        /// <param name="absPos">Absolute valve position in steps.</param>
        /// <returns>Valve position in percentage.</returns>
        public static int getRelativePos(int absPos)
        {
            // Zero total steps returns 0. Otherwise the division is whole-number, so 749 of 2000
            // steps gives 37, not 37.45.
            if (totalSteps != 0)
                return (int)((absPos * 100) / totalSteps);
            else
                return 0;
        }
    }
}
