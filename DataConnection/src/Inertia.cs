/*
 * Holds one moment of inertia as two numbers, kg·m² and lb·ft², which every setter updates
 * together so either unit can be read without converting. The value and otherValue properties,
 * plus unitString, otherUnitString and ToString, choose between them by reading
 * Settings.Default.UnitSelection on each call, so changing that setting switches what callers see
 * without touching the stored numbers.
 */
namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class to abstract inertia as a double in two different units.
    /// </summary>
    public class Inertia
    {
        /// <summary>
        /// Stored in kg·m²; after any setter it equals iInlbft2 divided by 23.7.
        /// </summary>
        private double iInkgm2;

        private double iInlbft2;

        /// <summary>
        /// Always takes kg·m², whatever the unit setting; for example 2 stores 47.4 lb·ft².
        /// </summary>
        public double metric
        {
            get { return this.iInkgm2; }

            set
            {
                this.iInkgm2 = value;
                this.iInlbft2 = value * 23.7; // 1 kgm^2 = 23.7 lbft^2
            }
        }

        public double value
        {
            get
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    return this.iInkgm2;
                }
                else
                {
                    return this.iInlbft2;
                }
            }

            set
            {
                if (Settings.Default.UnitSelection == "Metric")
                {
                    this.iInkgm2 = value;
                    this.iInlbft2 = value * 23.7;
                }
                else
                {
                    // Imperial input is divided back, so 47.4 stores 2 kg·m².
                    this.iInkgm2 = value / 23.7;
                    this.iInlbft2 = value;
                }
            }
        }

        /// <summary>
        /// Returns the unit that is not selected. It tests for "Imperial" while value tests for
        /// "Metric", so any other setting string makes both properties use lb·ft².
        /// </summary>
        public double otherValue
        {
            get
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    return this.iInkgm2;
                }
                else
                {
                    return this.iInlbft2;
                }
            }

            set
            {
                if (Settings.Default.UnitSelection == "Imperial")
                {
                    this.iInkgm2 = value;
                    this.iInlbft2 = value * 23.7;
                }
                else
                {
                    this.iInkgm2 = value / 23.7;
                    this.iInlbft2 = value;
                }
            }
        }

        public string unitString()
        {
            if (Settings.Default.UnitSelection == "Metric")
            {
                return "kg*m^2";
            }
            else
            {
                return "lb*ft^2";
            }
        }

        public string otherUnitString()
        {
            if (Settings.Default.UnitSelection == "Imperial")
            {
                return "kg*m^2";
            }
            else
            {
                return "lb*ft^2";
            }
        }

        /// <summary>
        /// Formats only the number, in the selected unit, with a numeric format string such as
        /// "F1"; add unitString for a label.
        /// </summary>
        public string ToString(string format)
        {
            if (Settings.Default.UnitSelection == "Metric")
            {
                return this.iInkgm2.ToString(format);
            }
            else
            {
                return this.iInlbft2.ToString(format);
            }
        }
    }
}
