/*
 * Holds one temperature in both Celsius and Fahrenheit. The tInC and tInF setters are the only
 * places the conversion happens, and value and otherValue route through them after reading
 * Settings.Default.UnitSelection to decide which scale the caller means. unitString,
 * otherUnitString and ToString follow the same setting, so they match what value returns at the
 * moment of the call.
 */
namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class to abstract temperature as a double in two different units.
    /// </summary>
    public class Temperature
    {
        /// <summary>
        /// Stored in Celsius; kept consistent with fahrenheit by the tInC and tInF setters.
        /// </summary>
        private double celsius;

        private double fahrenheit;

        public double tInC
        {
            get { return this.celsius; }

            set
            {
                this.celsius = value;
                // The conversion has an offset as well as a factor: 100 °C gives 212 °F and 0 °C
                // gives 32 °F, so a temperature difference passed through here would pick up the
                // 32.
                this.fahrenheit = (value * 1.8) + 32;
            }
        }

        public double tInF
        {
            get { return this.fahrenheit; }

            set
            {
                // The offset is subtracted before dividing: 212 °F gives (212 − 32) / 1.8 = 100
                // °C.
                this.celsius = (value - 32) / 1.8;
                this.fahrenheit = value;
            }
        }

        public double value
        {
            get
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    return this.tInC;
                }
                else
                {
                    return this.tInF;
                }
            }

            set
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    this.tInC = value;
                }
                else
                {
                    this.tInF = value;
                }
            }
        }

        public double otherValue
        {
            get
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    return this.tInC;
                }
                else
                {
                    return this.tInF;
                }
            }

            // Input is in the unselected scale: Celsius only when the setting is exactly
            // "Imperial", Fahrenheit otherwise.
            set
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    this.tInC = value;
                }
                else
                {
                    this.tInF = value;
                }
            }
        }

        public string unitString()
        {
            if (Settings.Default.UnitSelection == "Metric")
            {
                return "C";
            }
            else
            {
                return "F";
            }
        }

        public string otherUnitString()
        {
            if (Settings.Default.UnitSelection == "Imperial")
                return "C";
            else
                return "F";
        }

        public string ToString(string format)
        {
            if (Settings.Default.UnitSelection == "Metric")
            {
                return this.tInC.ToString(format);
            }
            else
            {
                return this.tInF.ToString(format);
            }
        }
    }
}
