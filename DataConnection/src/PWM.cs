namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class with parameters and methods linked to the brake controller PWM.
    /// The PWM % is converted to a PWM counter value (compare) to send to the hardware.
    /// When the ydPowerSupply setting is set to true, the IxvaTor 12V PWM power supply is used and the
    /// PWM percentage is adjusted with the PWMAdjusted method.
    /// </summary>
    public static class PWM
    {
        /// <summary>
        /// Holds the last value computed by SetDutyCycle. GetRawDutyCycle reads it, so SetDutyCycle
        /// must run first, as GetDutyCycle does.
        /// </summary>
        private static double PWMPercentage = 0.0;
        /// <summary>
        /// Rows must stay in ascending order of the first column and start at 0,0, because
        /// PWMAdjusted interpolates between neighbouring rows.
        /// </summary>
        private static double[,] PWMvsPercentage = new double[,] // PWM orders 5V equivalent vs PWM % to be typed in the triangle.
        {
          {  0.0,   0.0},
          { 12.8,  26.0},
          { 25.5,  37.0},
          { 38.3,  46.0},
          { 63.8,  63.0},
          { 76.5,  72.0},
          { 89.3,  83.0},
          {100.0, 100.0}
        };
        private const uint MAX_PERIOD = 20000; // Maximum period must remain this in IxvaTor 12V PWM power supply mode. 20000 * 20ns = 400us ==> 2.5kHz, which is the frequency the supply requires.
        private const int ydPowerMaxDuty = 92;

        public static uint periodUs
        {
            get
            {
                if (Settings.Default.ydPowerSupply == true)
                {
                    return MAX_PERIOD;
                }
                else
                {
                    return Settings.Default.PWMPeriod;
                }
            }

            set { Settings.Default.PWMPeriod = value; }
        }

        /// <summary>
        /// In 12V supply mode, minDuty, maxDuty and invertSignal ignore the stored settings. Their
        /// setters still write the settings, which take effect once the mode is off.
        /// </summary>
        public static double minDuty
        {
            get
            {
                if (Settings.Default.ydPowerSupply == true) // Minimum duty cycle must be zero in IxvaTor 12V PWM Power supply mode.
                {
                    return 0.0;
                }
                else
                {
                    return Settings.Default.minDuty;
                }
            }

            set { Settings.Default.minDuty = value; }
        }

        public static double maxDuty
        {
            get
            {
                if (Settings.Default.ydPowerSupply == true) // Maximum duty cycle must be 92% in IxvaTor 12V PWM Power supply mode.
                {
                    return ydPowerMaxDuty;
                }
                else
                {
                    return Settings.Default.maxDuty;
                }
            }

            set { Settings.Default.maxDuty = value; }
        }

        public static bool invertSignal
        {
            get
            {
                if (Settings.Default.ydPowerSupply == true) // Must not be inverted in IxvaTor 12V PWM Power supply mode.
                {
                    return false;
                }
                else
                {
                    return Settings.Default.invertPWM;
                }
            }

            set { Settings.Default.invertPWM = value; }
        }

        /// <summary>
        /// Calculates output value of first order linear extrapolation of one value using two sets of points.
        /// </summary>
        /// <param name="x">x0 is a subset of this range.</param>
        /// <param name="x0">Minimum x value in output range.</param>
        /// <param name="x1">Maximum x value in output range.</param>
        /// <param name="y0">Minimum y value in original range.</param>
        /// <param name="y1">Maximum y value in original range.</param>
        /// <returns>The y value corresponding to input x.</returns>
        public static double linear(double x, double x0, double x1, double y0, double y1)
        {
            // Equal x bounds return the midpoint of y instead of dividing by zero. An x outside
            // x0..x1 is extrapolated, not clamped.
            if (x1 - x0 == 0)
                return (y0 + y1) / 2;

            return (y0 + (x - x0) * (y1 - y0) / (x1 - x0));
        }

        /// <summary>
        /// Adjusts duty cycle percentage of PWM so that it corresponds to the proper percentage of the 5V equivalent at the triangle.
        /// </summary>
        /// <param name="percentage">PWM % percentage of 5V equivalent duty cycle.</param>
        /// <returns>Adjusted percentage for IxvaTor 12V PWM power supply.</returns>
        public static double PWMAdjusted(double percentage)
        {
            // Check for very low values.
            if (percentage <= 0)
                return 0.0;

            int i = 0;
            // The loop stops at the first row whose first column reaches the input, capped at the
            // last row, so inputs above 100 extrapolate the last segment. The early return for
            // zero or less keeps i at least 1. An input of 50 falls between 38.3 and 63.8 and
            // gives 46 + 11.7 * 17 / 25.5 = 53.8.
            while (PWMvsPercentage[i, 0] < percentage && i < 7)
                i++;

            return linear(
                percentage,
                PWMvsPercentage[i - 1, 0],
                PWMvsPercentage[i, 0],
                PWMvsPercentage[i - 1, 1],
                PWMvsPercentage[i, 1]);
        }

        /// <summary>
        /// Sets the duty cycle.
        /// </summary>
        /// <param name="percentage">Duty cycle, in percent.</param>
        /// <returns>PWMPercentage.</returns>
        public static double SetDutyCycle(double percentage)
        {
            if (Settings.Default.ydPowerSupply == true) // If the PWM power supply is being used, must adjust PWM percentage to account for different PWM triangle.
            {
                percentage = (percentage * Settings.Default.ydPowerMaxVoltage) / 192.0;
                percentage = PWMAdjusted(percentage);
            }

            // Maps 0..100 onto minDuty..maxDuty without clamping. With min 10 and max 90, 25%
            // gives 30, and inversion then gives 70.
            double m = (maxDuty - minDuty) / 100.0;
            PWMPercentage = minDuty + (m * percentage);

            if (invertSignal)
            {
                PWMPercentage = 100.0 - PWMPercentage;
            }

            return PWMPercentage;
        }

        /// <summary>
        /// Sets the duty cycle and gets its raw value.
        /// </summary>
        /// <param name="percentage">Duty cycle, in percent.</param>
        /// <returns>Raw duty cycle.</returns>
        public static uint GetDutyCycle(double percentage)
        {
            SetDutyCycle(percentage);
            return GetRawDutyCycle();
        }

        /// <summary>
        /// Gets the raw duty cycle.
        /// </summary>
        /// <returns>Raw duty cycle ready to be sent via USB.</returns>
        public static uint GetRawDutyCycle()
        {
            // Truncates to whole counts, so 30% of a 10000-count period gives 3000.
            return (uint)(PWMPercentage * GetRawPeriod() / 100.0);
        }

        /// <summary>
        /// Gets the raw period.
        /// </summary>
        /// <returns>Raw PWM period.</returns>
        public static uint GetRawPeriod()
        {
            if (Settings.Default.ydPowerSupply == true) // Frequency must be 2.5kHz in IxvaTor 12V PWM Power supply mode.
            {
                // Returns MAX_PERIOD, 20000 counts. GetRawDutyCycle scales against this value.
                return MAX_PERIOD;
            }
            else
            {
                return Settings.Default.PWMPeriod;
            }
        }
    }
}
