/*
 * Holds one torque in both newton-metres and pound-feet, at 0.7375621492780272 lb·ft per N·m. The
 * torqueInNm and torqueInLbFt setters each write both fields, and value and otherValue delegate to
 * them after checking Settings.Default.UnitSelection, so the pair stays consistent whichever
 * property is written. unitString, otherUnitString and ToString follow the same setting.
 */
namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class to abstract torque as a double in two different units.
    /// </summary>
    public class Torque
    {
        /// <summary>
        /// Stored in N·m; after any setter it equals poundFeet divided by 0.7375621492780272.
        /// </summary>
        private double newtonMetres;

        private double poundFeet;

        public double torqueInNm
        {
            get { return this.newtonMetres; }

            set
            {
                this.newtonMetres = value;
                // Example: 100 N·m stores about 73.756 lb·ft.
                this.poundFeet = value * 0.7375621492780272;
            }
        }

        public double torqueInLbFt
        {
            get { return this.poundFeet; }

            set
            {
                // Dividing by the same factor reverses it, so 73.756 lb·ft stores about 100 N·m.
                this.newtonMetres = value / 0.7375621492780272;
                this.poundFeet = value;
            }
        }

        /// <summary>
        /// Reads and writes in N·m when the setting is "Metric", and in lb·ft for any other string.
        /// </summary>
        public double value
        {
            get
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    return this.torqueInNm;
                }
                else
                {
                    return this.torqueInLbFt;
                }
            }

            set
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    this.torqueInNm = value;
                }
                else
                {
                    this.torqueInLbFt = value;
                }
            }
        }

        /// <summary>
        /// Uses the unit opposite to value, but it matches "Imperial" exactly, so a setting that is
        /// neither string makes it use lb·ft like value.
        /// </summary>
        public double otherValue
        {
            get
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    return this.torqueInNm;
                }
                else
                {
                    return this.torqueInLbFt;
                }
            }

            set
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    this.torqueInNm = value;
                }
                else
                {
                    this.torqueInLbFt = value;
                }
            }
        }

        public string unitString()
        {
            if (Settings.Default.UnitSelection == "Metric")
            {
                return "Nm";
            }
            else
            {
                return "lbft";
            }
        }

        public string otherUnitString()
        {
            if (Settings.Default.UnitSelection == "Imperial")
            {
                return "Nm";
            }
            else
            {
                return "lbft";
            }
        }

        /// <summary>
        /// Formats only the number, in the selected unit; unitString gives "Nm" or "lbft" to go
        /// with it.
        /// </summary>
        public string ToString(string format)
        {
            if (Settings.Default.UnitSelection == "Metric")
            {
                return this.torqueInNm.ToString(format);
            }
            else
            {
                return this.torqueInLbFt.ToString(format);
            }
        }
    }
}
