/*
 * Holds one length as centimetres and inches, kept in step by every setter. Each access reads
 * Settings.Default.UnitSelection to decide which number value, otherValue, unitString and ToString
 * expose. Writing through value or otherValue takes input in the unit that property currently
 * reports, and the other number is filled in with the 2.54 cm-per-inch factor.
 */
namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class to abstract length as a double in two different units.
    /// </summary>
    public class Length
    {
        /// <summary>
        /// Both fields start at zero, and the empty constructor leaves them so until a setter runs.
        /// </summary>
        private double lengthInCm;
        private double lengthInInches;

        public Length()
        {
        }

        /// <summary>
        /// Always takes centimetres, whatever the unit setting; 25.4 stores 10 inches.
        /// </summary>
        public double metric
        {
            get
            {
                return this.lengthInCm;
            }

            set
            {
                this.lengthInCm = value;
                this.lengthInInches = value / 2.54;
            }
        }

        public double value
        {
            get
            {
                if (Settings.Default.UnitSelection == "Metric")
                    return this.lengthInCm;
                else
                    return this.lengthInInches;
            }

            set
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    this.lengthInCm = value;
                    this.lengthInInches = value / 2.54;
                }
                else
                {
                    // Imperial input is multiplied back, so 10 inches stores 25.4 cm.
                    this.lengthInCm = value * 2.54;
                    this.lengthInInches = value;
                }
            }
        }

        /// <summary>
        /// Reports the unselected unit: centimetres only when the setting is exactly "Imperial",
        /// inches otherwise.
        /// </summary>
        public double otherValue
        {
            get
            {
                if (Settings.Default.UnitSelection == "Imperial")
                    return this.lengthInCm;
                else
                    return this.lengthInInches;
            }

            set
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    this.lengthInCm = value;
                    this.lengthInInches = value / 2.54;
                }
                else
                {
                    this.lengthInCm = value * 2.54;
                    this.lengthInInches = value;
                }
            }
        }

        public string unitString()
        {
            if (Settings.Default.UnitSelection == "Metric")
                return "cm";
            else
                return "in.";
        }

        public string otherUnitString()
        {
            if (Settings.Default.UnitSelection == "Imperial")
                return "cm";
            else
                return "in.";
        }

        /// <summary>
        /// Formats only the number, in the selected unit; pair it with unitString, which returns
        /// "cm" or "in.".
        /// </summary>
        public string ToString(string format)
        {
            if (Settings.Default.UnitSelection == "Metric")
                return this.lengthInCm.ToString(format);
            else
                return this.lengthInInches.ToString(format);
        }
    }
}
