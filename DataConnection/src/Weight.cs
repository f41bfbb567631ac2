/*
 * Holds one weight in kilograms and pounds at once, updated together by every setter at 2.20462
 * lbs per kg. Settings.Default.UnitSelection is read on each access, so value, otherValue,
 * unitString and ToString switch units as soon as that setting changes while the stored numbers
 * stay the same.
 */
namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class to abstract weight as a double in two different units.
    /// </summary>
    public class Weight
    {
        /// <summary>
        /// Both fields start at zero until a setter runs; the empty constructor sets nothing.
        /// </summary>
        private double weightInKg;
        private double weightInLbs;

        public Weight()
        {
        }

        /// <summary>
        /// Always takes kilograms; 50 kg stores 110.231 lbs.
        /// </summary>
        public double metric
        {
            get
            {
                return this.weightInKg;
            }

            set
            {
                this.weightInKg = value;
                this.weightInLbs = value * 2.20462;
            }
        }

        public double value
        {
            get
            {
                if (Settings.Default.UnitSelection == "Metric")
                    return this.weightInKg;
                else
                    return this.weightInLbs;
            }

            set
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    this.weightInKg = value;
                    this.weightInLbs = value * 2.20462;
                }
                else
                {
                    // Pound input is divided back, so 110.231 lbs stores about 50 kg.
                    this.weightInKg = value / 2.20462;
                    this.weightInLbs = value;
                }
            }
        }

        /// <summary>
        /// Reports kilograms only when the setting is exactly "Imperial", pounds otherwise.
        /// </summary>
        public double otherValue
        {
            get
            {
                if (Settings.Default.UnitSelection == "Imperial")
                    return this.weightInKg;
                else
                    return this.weightInLbs;
            }

            set
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    this.weightInKg = value;
                    this.weightInLbs = value * 2.20462;
                }
                else
                {
                    this.weightInKg = value / 2.20462;
                    this.weightInLbs = value;
                }
            }
        }

        public string unitString()
        {
            if (Settings.Default.UnitSelection == "Metric")
                return "kg";
            else
                return "lbs";
        }

        public string otherUnitString()
        {
            if (Settings.Default.UnitSelection == "Imperial")
                return "kg";
            else
                return "lbs";
        }

        /// <summary>
        /// Formats only the number, in the selected unit; add unitString, "kg" or "lbs", for a
        /// label.
        /// </summary>
        public string ToString(string format)
        {
            if (Settings.Default.UnitSelection == "Metric")
                return this.weightInKg.ToString(format);
            else
                return this.weightInLbs.ToString(format);
        }
    }
}
