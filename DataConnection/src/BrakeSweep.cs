/*
 * Drives the brake value from settings instead of a speed controller. During the logging delay it
 * sets the start brake and a per-second rate. While sweepOn is set, it adds that rate each step,
 * and with neither flag set it holds the last value. Init records the starting RPM, against which
 * the first step measures the RPM rate.
 */
using System;

namespace DataConnection
{
    /*
      This just sweeps the brake load
      It can operate in two modes: RPM or percentage
    */
    public class BrakeSweep
    {
        private double brakeValue;
        private double brakeSweepRate;
        private double previousRPM;
        private double previousBrakeVal;

        public void Init(double RPM)
        {
            this.previousRPM = RPM;
            this.brakeSweepRate = 0;
            this.previousBrakeVal = 0.0;

        }
        public double CalcBrakeVal(double currentRPM, double targetRPM, double deltaT,
            bool loggingDelay, bool sweepOn, bool fixedBrakeOn)
        {
            // Unlike the regulators, fixed brake here applies whatever the previous output was.
            if (fixedBrakeOn)
            {
                if (currentRPM != 0) return Settings.Properties.Settings.Default.brakeForceAfterRun;
                else return 0;
            }
            
            if (loggingDelay)
            {
                this.brakeValue = Settings.Properties.Settings.Default.brakeSweepStartBrake;
                double deltaRPM = Settings.Properties.Settings.Default.brakeSweepEndRPM
                    - Settings.Properties.Settings.Default.brakeSweepStartRPM;
                if (Settings.Properties.Settings.Default.brakeSweepRpmMode)
                {
                    if (Settings.Properties.Settings.Default.brakeSweepStartRPM < Settings.Properties.Settings.Default.brakeSweepEndRPM)
                    {
                        // The rate brings the brake from its start value to 0 in the time the
                        // sweep takes to cover the RPM span. For example, start brake 60 and 2000
                        // to 6000 RPM at 200 RPM/s give -60 × 200 / 4000 = -3 %/s, reaching 0
                        // after 20 s.
                        this.brakeSweepRate = -brakeValue * Settings.Properties.Settings.Default.brakeSweepSweepRate / deltaRPM;
                    }
                    else
                    {
                        // For a downward span the same formula aims at 100 instead of 0. For
                        // example, brake 60 with a span of -4000 RPM at -200 RPM/s gives 40 × -200
                        // / -4000 = 2 %/s.
                        this.brakeSweepRate = (100 - brakeValue) * Settings.Properties.Settings.Default.brakeSweepSweepRate / deltaRPM;
                    }
                }
                else
                {
                    this.brakeSweepRate = Settings.Properties.Settings.Default.brakePercentSweepRate;
                }
            }
            else if (sweepOn)
            {
                double newSweepRate = (currentRPM - this.previousRPM) / deltaT;
                this.previousRPM = currentRPM;
                double rpmError = newSweepRate - Settings.Properties.Settings.Default.brakeSweepSweepRate;
                double deltaBrake = this.brakeSweepRate * deltaT;
                if (Settings.Properties.Settings.Default.brakeSweepRpmMode)
                {
                    if (Settings.Properties.Settings.Default.brakeSweepSweepRate > 0.0)
                    {
                        // In RPM mode the brake is held for this step if the engine already
                        // changes speed faster than the set rate in the sweep direction.
                        if (rpmError > 0.0)
                        {
                            deltaBrake = 0.0;
                        }
                    }
                    else if (rpmError < 0.0)
                    {
                        deltaBrake = 0.0;
                    }
                }
                this.brakeValue += deltaBrake;
                this.brakeValue = Math.Max(this.brakeValue, 0f);
                this.brakeValue = Math.Min(this.brakeValue, 100f);
            }
            this.previousBrakeVal = this.brakeValue;
            this.previousRPM = currentRPM;
            return this.brakeValue;
        }
    }
}
