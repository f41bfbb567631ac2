namespace DataConnection
{
    using System.Collections.Generic;
    using System.Linq;
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Sensor and brake configuration class.
    /// </summary>
    public static class SensorAndBrakeConfig
    {
        public const int PWM_BRAKE_TYPE = 0;
        public const int STEPPER_BRAKE_TYPE = 1;
        public const int ANALOG_BRAKE_TYPE = 2;
        public const int IXVATOR_BRAKE_TYPE = 3;
        /// <summary>
        /// Loaded once from settings when the class is first used. Every setter below changes this
        /// copy and writes it back to sensorAndBrakeConfig.
        /// </summary>
        public static short sensorAndBrakeConfigWord = (short)Settings.Default.sensorAndBrakeConfig; // Sensors and brakes configuration
        /// <summary>
        /// Only SetBrakeType changes this word, and it keeps bits 11 and 12 equal to those in the
        /// first word.
        /// </summary>
        public static short sensorAndBrakeConfigWord2 = (short)Settings.Default.sensorAndBrakeConfig2; // Duplicate for cleaner Hardware design.
        public static int stepperAbsolutePosition = 0; // Stepper motor absolute position in steps.

        /// <summary>
        /// Single-bit masks: load cell 2 is bit 7, RPM 2 is bit 8, brakes 1 and 2 are bits 9 and
        /// 10, and the stepper and analog brakes are bits 11 and 12.
        /// </summary>
        private const short LOADCELL_ATTACHED = 1;
        private const short EGT_ATTACHED = 2;
        private const short AUX1_ATTACHED = 4;
        private const short DUMMY = 8;
        private const short BME280_ATTACHED = 16;
        private const short AUX2_ATTACHED = 32;
        private const short AUX3_ATTACHED = 64;
        private const short LOADCELL2_ATTACHED = 128;
        private const short RPM2_ATTACHED = 256;
        private const short BRAKE1_ATTACHED = 512;
        private const short BRAKE2_ATTACHED = 1024;
        private const short STEPPER_BRAKE = 2048;
        private const short ANALOG_BRAKE = 4096;
        private const short PWM_BRAKE = 8192;

        /// <summary>
        /// Determines if the load cell is calculating for the selected roller.
        /// </summary>
        /// <param name="roller">Brake number. If the sensor and brake configuration is
        /// even-only (number of brakes selected is greater than the number of RPM sensors), 1 and 2
        /// will return the same.
        /// </param>
        /// <returns>A value indicating whether the load cell calculates for the chosen roller.</returns>
        public static bool LoadCellActive(int roller)
        {
            // Function index 1 on either RPM sensor, or physically linked brakes, makes both
            // rollers 1 and 2 active. Otherwise each roller needs its own sensor at index 0.
            // Rollers 3 and 4 follow only fourBrakes, and any other roller number returns false.
            switch (roller)
            {
                case 1: // Left roller
                    {
                        if ((Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
                            || (Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                            || (Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                            || Settings.Default.physicallyLinkedBrakes)
                        {
                            return true;
                        }
                    }

                    break;
                case 2: // Right roller
                    {
                        if ((Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
                            || (Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                            || (Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                            || Settings.Default.physicallyLinkedBrakes)
                        {
                            return true;
                        }
                    }

                    break;
                case 3:
                case 4:
                    {
                        if (Settings.Default.fourBrakes)
                        {
                            return true;
                        }
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Determines what is the number of RPM sensors, based on the selected sensor to brake ratio.
        /// </summary>
        /// <returns>Number of RPM sensors.</returns>
        public static uint NumberOfRPMSensors()
        {
            uint n = 0;

            if (Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
            {
                n++;
            }

            if (Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
            {
                n++;
            }

            // This must follow the two counts above, because index 1 on either sensor overrides
            // them to a single sensor. Sensors 3 and 4 are added afterwards, so rpm1 at 0, rpm2 at
            // 1, rpm3 at 0 and rpm4 at 2 with four brakes gives 2.
            if ((Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex) || (Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex))
            {
                n = 1;
            }

            if (Settings.Default.fourBrakes)
            {
                if ((Settings.Default.rpm3FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
                    || (Settings.Default.rpm3FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex))
                {
                    n++;
                }

                if ((Settings.Default.rpm4FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
                    || (Settings.Default.rpm4FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex))
                {
                    n++;
                }
            }

            return n;
        }

        /// <summary>
        /// Determines how many load cells there are present.
        /// </summary>
        /// <returns>Number of load cells.</returns>
        public static uint NumberOfLoadCells()
        {
            // fourBrakes takes precedence over the load cell 2 bit. Without either, one load cell
            // is always reported.
            if (Settings.Default.fourBrakes)
            {
                return 4;
            }

            if ((sensorAndBrakeConfigWord & LOADCELL2_ATTACHED) > 0)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Determines how many PWM brakes there are present.
        /// </summary>
        /// <returns>Number of brakes.</returns>
        public static uint NumberOfPWMBrakes()
        {
            // A stepper or analog bit means no PWM brakes at all. Unlike the analog and stepper
            // counts, brake 2 alone without brake 1 counts as zero here.
            if (((sensorAndBrakeConfigWord & ANALOG_BRAKE) > 0) || ((sensorAndBrakeConfigWord & STEPPER_BRAKE) > 0))
            {
                return 0;
            }

            if (Settings.Default.fourBrakes)
            {
                return 4;
            }

            if (((sensorAndBrakeConfigWord & BRAKE1_ATTACHED) > 0) && ((sensorAndBrakeConfigWord & BRAKE2_ATTACHED) > 0))
            {
                return 2;
            }

            if ((sensorAndBrakeConfigWord & BRAKE1_ATTACHED) > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Determines how many analog brakes there are present.
        /// </summary>
        /// <returns>Number of brakes.</returns>
        public static uint NumberOfAnalogBrakes()
        {
            if ((sensorAndBrakeConfigWord & ANALOG_BRAKE) == 0)
            {
                return 0;
            }

            // Once the analog bit is set, fourBrakes overrides the brake bits, and either brake
            // bit alone counts as one.
            if (Settings.Default.fourBrakes)
            {
                return 4;
            }

            if (((sensorAndBrakeConfigWord & BRAKE1_ATTACHED) > 0) && ((sensorAndBrakeConfigWord & BRAKE2_ATTACHED) > 0))
            {
                return 2;
            }

            if (((sensorAndBrakeConfigWord & BRAKE1_ATTACHED) > 0) || ((sensorAndBrakeConfigWord & BRAKE2_ATTACHED) > 0))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Determines how many stepper brakes there are present.
        /// </summary>
        /// <returns>Number of brakes.</returns>
        public static uint NumberOfStepperBrakes()
        {
            if ((sensorAndBrakeConfigWord & STEPPER_BRAKE) == 0)
            {
                return 0;
            }

            // Same rule as the analog count, keyed on the stepper bit.
            if (Settings.Default.fourBrakes)
            {
                return 4;
            }

            if (((sensorAndBrakeConfigWord & BRAKE1_ATTACHED) > 0) && ((sensorAndBrakeConfigWord & BRAKE2_ATTACHED) > 0))
            {
                return 2;
            }

            if (((sensorAndBrakeConfigWord & BRAKE1_ATTACHED) > 0) || ((sensorAndBrakeConfigWord & BRAKE2_ATTACHED) > 0))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Sets a value indicating whether brake 1, brake 2 or both are attached.
        /// These values should be attached when setting the id word.
        /// </summary>
        /// <param name="nBrakes">Number of brakes connected to the dyno.</param>
        /// <returns>Configuration word.</returns>
        public static int SetNumberOfBrakes(uint nBrakes)
        {
            // 1 sets brake 1 and clears brake 2. 2 and 4 set both bits, because four brakes are
            // tracked by the fourBrakes setting rather than this word. 0, 3 and any other count
            // clear both.
            if (nBrakes == 1)
            {
                sensorAndBrakeConfigWord |= BRAKE1_ATTACHED;
                sensorAndBrakeConfigWord &= ~BRAKE2_ATTACHED;
            }
            else if ((nBrakes == 2) || (nBrakes == 4))
            {
                sensorAndBrakeConfigWord |= (BRAKE1_ATTACHED | BRAKE2_ATTACHED);
            }
            else
            {
                sensorAndBrakeConfigWord &= ~(BRAKE1_ATTACHED | BRAKE2_ATTACHED);
            }

            Settings.Default.sensorAndBrakeConfig = sensorAndBrakeConfigWord;

            return sensorAndBrakeConfigWord;
        }

        /// <summary>
        /// Sets the brake type - PWM (0), stepper motor (1) or analog (2).
        /// These values should be attached when setting the id word.
        /// </summary>
        /// <param name="type">Brake type.</param>
        /// <returns>Configuration word.</returns>
        public static int SetBrakeType(uint type)
        {
            // Both words lose the stepper and analog bits first so the two types never overlap.
            // Type 0, 3 or any other value leaves them clear, which BrakeTypeAttached reads as PWM.
            sensorAndBrakeConfigWord &= ~(STEPPER_BRAKE | ANALOG_BRAKE); // Bit 11 and 12
            sensorAndBrakeConfigWord2 &= ~(STEPPER_BRAKE | ANALOG_BRAKE);

            if (type == STEPPER_BRAKE_TYPE)
            {
                // Stepper motor
                sensorAndBrakeConfigWord |= STEPPER_BRAKE;
                sensorAndBrakeConfigWord2 |= STEPPER_BRAKE;
            }
            else if (type == ANALOG_BRAKE_TYPE)
            {
                // Analog brake
                sensorAndBrakeConfigWord |= ANALOG_BRAKE;
                sensorAndBrakeConfigWord2 |= ANALOG_BRAKE;
            }

            Settings.Default.sensorAndBrakeConfig = sensorAndBrakeConfigWord;
            Settings.Default.sensorAndBrakeConfig2 = sensorAndBrakeConfigWord2;

            return sensorAndBrakeConfigWord;
        }

        /// <summary>
        /// Determines how many brakes are attached.
        /// </summary>
        /// <returns>Number of brakes.</returns>
        public static int NumberOfBrakes()
        {
            if (Settings.Default.fourBrakes)
            {
                return 4;
            }

            // Brake 2 is checked before brake 1, so brake 2 alone counts as two brakes.
            if ((sensorAndBrakeConfigWord & BRAKE2_ATTACHED) != 0)
            {
                return 2;
            }

            if ((sensorAndBrakeConfigWord & BRAKE1_ATTACHED) != 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Determines what the brake type attached is.
        /// </summary>
        /// <returns>Code for the brake.</returns>
        public static int BrakeTypeAttached()
        {
            // Stepper wins if both type bits are set, and no type bit means PWM.
            if ((sensorAndBrakeConfigWord & STEPPER_BRAKE) != 0)
            {
                return STEPPER_BRAKE_TYPE;
            }

            if ((sensorAndBrakeConfigWord & ANALOG_BRAKE) != 0)
            {
                return ANALOG_BRAKE_TYPE;
            }

            return PWM_BRAKE_TYPE;
        }

        /// <summary>
        /// Sets a value indicating whether one or two load cells are attached.
        /// These values should be attached when setting the id word.
        /// </summary>
        /// <param name="nLoadCells">Number of load cells connected to the dyno.</param>
        /// <returns>Configuration word.</returns>
        public static int SetNumberOfLoadCells(uint nLoadCells)
        {
            // 4 is treated like 2 for this bit. Any other count, including 0, clears it.
            if ((nLoadCells == 2) || (nLoadCells == 4)) // Two load cells
            {
                sensorAndBrakeConfigWord |= LOADCELL2_ATTACHED;
            }
            else
            {
                sensorAndBrakeConfigWord &= ~LOADCELL2_ATTACHED;
            }

            Settings.Default.sensorAndBrakeConfig = sensorAndBrakeConfigWord;

            return sensorAndBrakeConfigWord;
        }

        /// <summary>
        /// Sets a value indicating whether one or two RPM sensors are attached.
        /// If there are two RPM sensors, one has to be for each roller.
        /// If there is only one RPM sensor, the sensor that is attached to brake 1 is used
        /// and it is averaged for each roller.
        /// These values should be attached when setting the id word.
        /// </summary>
        /// <param name="isOn">True if two RPM sensors.</param>
        public static void SetRPMSensor2(bool isOn)
        {
            if (isOn)
            {
                sensorAndBrakeConfigWord |= RPM2_ATTACHED;
            }
            else
            {
                sensorAndBrakeConfigWord &= ~RPM2_ATTACHED;
            }

            Settings.Default.sensorAndBrakeConfig = sensorAndBrakeConfigWord;
        }

        /// <summary>
        /// Sets a value indicating whether a given analog channel is attached.
        /// </summary>
        /// <param name="attached">True is channel 'channel' is attached.</param>
        /// <param name="channel">Analog channel.</param>
        public static void SetAuxAttached(bool attached, int channel)
        {
            // Any channel other than 1 or 2 maps to AUX3. AuxAttached uses the same mapping and
            // must stay in step with it.
            short mask;
            switch (channel)
            {
                case 1: mask = AUX1_ATTACHED; break;
                case 2: mask = AUX2_ATTACHED; break;
                default:
                    mask = AUX3_ATTACHED; break;
            }

            if (attached)
            {
                sensorAndBrakeConfigWord |= mask;
            }
            else
            {
                // ~ on a short yields an int, so the cast is needed for the compound assignment to
                // compile.
                sensorAndBrakeConfigWord &= (short)~mask;
            }

            Settings.Default.sensorAndBrakeConfig = sensorAndBrakeConfigWord;
        }

        /// <summary>
        /// Gets a value indicating whether analog channel 'channel' is enabled.
        /// </summary>
        /// <param name="channel">Analog channel.</param>
        /// <returns>True is analog channel 'channel' is enabled.</returns>
        public static bool AuxAttached(int channel)
        {
            int mask;
            switch (channel)
            {
                case 1: mask = AUX1_ATTACHED; break;
                case 2: mask = AUX2_ATTACHED; break;
                default:
                    mask = AUX3_ATTACHED; break;
            }

            return (sensorAndBrakeConfigWord & mask) > 0;
        }

        /// <summary>
        /// Sets a value indicating whether the bme280 sensor is enabled.
        /// </summary>
        /// <param name="attached">True if bme280 sensor is attached.</param>
        public static void SetBme280Attached(bool attached)
        {
            short oldSensorAndBrakeConfigWord = sensorAndBrakeConfigWord;
            if (attached)
            {
                sensorAndBrakeConfigWord |= BME280_ATTACHED;
            }
            else
            {
                sensorAndBrakeConfigWord &= ~BME280_ATTACHED;
            }

            // Settings are written back only when the bit actually changes, unlike the other
            // setters.
            if (oldSensorAndBrakeConfigWord != sensorAndBrakeConfigWord)
            {
                Settings.Default.sensorAndBrakeConfig = sensorAndBrakeConfigWord;
            }
        }

        public enum ChannelType { UNUSED, AUTO, FREQUENCY }

        /// <summary>
        /// The setup of one input channel: its display name, unit, input index and how it is used.
        /// </summary>
        public class OneChannelSetup
        {
            public string name;
            public string unitType;
            public int channelIndex;
            public ChannelType channelType;
        }

        /// <summary>
        /// The eight analog inputs of the box, channelIndex 0 to 7, from the setting auxSetup.
        /// </summary>
        public static List<OneChannelSetup> auxSetup;

        /// <summary>
        /// The RPM inputs, keyed "RPM1" to "RPM4", from the setting rpmSetup.
        /// </summary>
        public static Dictionary<string, OneChannelSetup> rpmSetup;

        static SensorAndBrakeConfig()
        {
            LoadChannelSetup();
        }

        /// <summary>
        /// Reads auxSetup and rpmSetup from the settings. Each setting holds entries separated by
        /// '*', each "name,unit,TYPE"; an entry's position is its channel index.
        /// </summary>
        public static void LoadChannelSetup()
        {
            auxSetup = ReadChannelSetup(Settings.Default.auxSetup);
            rpmSetup = ReadChannelSetup(Settings.Default.rpmSetup).ToDictionary(x => "RPM" + (x.channelIndex + 1));
        }

        private static List<OneChannelSetup> ReadChannelSetup(string setupString)
        {
            return setupString.Split(new[] { '*' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(','))
                .Select((fields, index) => new OneChannelSetup
                {
                    name = fields[0],
                    unitType = fields[1],
                    channelIndex = index,
                    channelType = (ChannelType)System.Enum.Parse(typeof(ChannelType), fields[2]),
                })
                .ToList();
        }
    }
}
