/*
 * Holds one power figure in kW, mechanical horsepower and metric horsepower (PS) at once. Each
 * setter recomputes the other two from its own input, and value reads
 * Settings.Default.powerSelection on every access to pick which one to expose.
 */
namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Class to abstract power as a double in three different units.
    /// </summary>
    public class Power
    {
        private double powerInHP;

        private double powerInPS;

        private double powerInkW;

        /// <summary>
        /// Sets from kilowatts by dividing by each unit's size in kW; 74.57 kW stores about 100 HP
        /// and 101.39 PS.
        /// </summary>
        public double kW
        {
            get { return powerInkW; }
            set
            {
                powerInkW = value;
                powerInHP = value / 0.74569987;
                powerInPS = value / 0.73549875;
            }
        }

        public double HP
        {
            get { return powerInHP; }
            set
            {
                powerInHP = value;
                // 1.01386967 is the HP-to-PS ratio, equal to 0.74569987 divided by 0.73549875, so
                // 100 HP stores 101.387 PS and 74.57 kW.
                powerInPS = value * 1.01386967;
                powerInkW = value * 0.74569987;
            }
        }

        public double PS
        {
            get { return powerInPS; }
            set
            {
                powerInHP = value / 1.01386967;
                powerInPS = value;
                powerInkW = value * 0.73549875;
            }
        }

        public double value
        {
            get
            {
                // Only "HP" and "PS" are matched; any other setting string means kW, for both
                // reading and writing.
                if (Settings.Default.powerSelection == "HP")
                    return powerInHP;
                else if (Settings.Default.powerSelection == "PS")
                    return powerInPS;
                else
                    return powerInkW;
            }

            set
            {
                if (Settings.Default.powerSelection == "HP")
                {
                    powerInHP = value;
                    powerInPS = value * 1.01386967;
                    powerInkW = value * 0.74569987;
                }
                else if (Settings.Default.powerSelection == "PS")
                {
                    powerInHP = value / 1.01386967;
                    powerInPS = value;
                    powerInkW = value * 0.73549875;
                }
                else
                {
                    powerInHP = value / 0.74569987;
                    powerInPS = value / 0.73549875;
                    powerInkW = value;
                }
            }
        }

        public string unitString()
        {
            // Returns the powerSelection setting itself as the label, so when value falls back to
            // kW the label is whatever string is stored.
            return Settings.Default.powerSelection;
        }
    }
}
