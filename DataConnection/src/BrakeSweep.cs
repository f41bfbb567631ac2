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
            bool logginDelay, bool sweepOn, bool fixedBrakeOn)
        {
            if (fixedBrakeOn)
            {
                if (currentRPM != 0) return (double)Settings.Properties.Settings.Default.brakeForceAfterRun;
                else return 0;
            }
            
            if (logginDelay)
            {
                // During the logging delay the brake is held at the start value, and the rate is
                // set up again on every call.
                this.brakeValue = (double)Settings.Properties.Settings.Default.brakeSweepStartBrake;
                double deltaRPM = (double)((double)Settings.Properties.Settings.Default.brakeSweepEndRPM
                    -( double)Settings.Properties.Settings.Default.brakeSweepStartRPM);
                if ((bool)Settings.Properties.Settings.Default.brakeSweepRpmMode)
                {
                    if ((double)Settings.Properties.Settings.Default.brakeSweepStartRPM < (double)Settings.Properties.Settings.Default.brakeSweepEndRPM)
                    {
                        // Rising-RPM sweep: rate in percent per second chosen so the brake falls
                        // from the start value to 0 over the RPM span. For example, start 60%,
                        // span 1000 RPM, 100 RPM/s gives -6 %/s.
                        this.brakeSweepRate = (double)(-brakeValue * (double)Settings.Properties.Settings.Default.brakeSweepSweepRate / deltaRPM);
                    }
                    else
                    {
                        // Falling-RPM sweep: the brake rises toward 100% over the span; deltaRPM
                        // is negative here, and the sign comes from the configured sweep rate.
                        this.brakeSweepRate = (double) ((100 - brakeValue) *(double)Settings.Properties.Settings.Default.brakeSweepSweepRate / deltaRPM);
                    }
                }
                else
                {
                    this.brakeSweepRate = (double)Settings.Properties.Settings.Default.brakePercentSweepRate;
                }
            }
            else if (sweepOn)
            {
                // Measured RPM/s; deltaT must be nonzero or this is infinite or NaN.
                double newSweepRate = (double)(currentRPM - this.previousRPM) / deltaT;
                this.previousRPM = currentRPM;
                double rpmError = newSweepRate - (double)Settings.Properties.Settings.Default.brakeSweepSweepRate;
                double deltaBrake = this.brakeSweepRate * deltaT;
                if ((bool)Settings.Properties.Settings.Default.brakeSweepRpmMode)
                {
                    if ((double)Settings.Properties.Settings.Default.brakeSweepSweepRate > 0.0)
                    {
                        // In RPM mode the brake is held whenever the engine already changes speed
                        // faster than the target rate, so the step waits for RPM to catch up.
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
                // Kept within 0..100 percent.
                this.brakeValue = Math.Max(this.brakeValue, 0f);
                this.brakeValue = Math.Min(this.brakeValue, 100f);
            }
            this.previousBrakeVal = this.brakeValue;
            this.previousRPM = currentRPM;
            return this.brakeValue;
        }
    }
}
