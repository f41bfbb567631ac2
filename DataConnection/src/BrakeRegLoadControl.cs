/*
 * Computes a 0–100 brake value from engine RPM with a proportional law whose zero point moves,
 * plus a term on the change in angular speed. Init must run first: it loads the scaling curves and
 * start offset from settings and records the starting RPM. During the logging delay the start
 * offset holds the engine near the start RPM. The sweep offset is then recomputed so the main gain
 * gives the same brake. Once sweeping, that offset rises at a set rate.
 */
using System;
using ZedGraph;

namespace DataConnection
{
    public class BrakeRegLoadControl
    {
        #region France Changes
        private double loadControlOffsetStart;
        #endregion
        private double loadControlOffset;
        private double previousRPM;
        public double controllerStartRPM;
        private PointPairList gainScalingCurve;
        private PointPairList sweepRateScalingCurve;
        private double previousBrakeVal;
        public void Init(double RPM)
        {
            loadControlOffset = 0.0;
            previousBrakeVal = 0.0;
            #region France Changes
            previousRPM = RPM;

            gainScalingCurve = DynoUtils.StringToCurve(Settings.Properties.Settings.Default.gainScalingCurve);
            sweepRateScalingCurve = DynoUtils.StringToCurve(Settings.Properties.Settings.Default.sweepRateScalingCurve);
            controllerStartRPM = Settings.Properties.Settings.Default.loadControlStartRPM;
            // At the start RPM, with no speed change, this offset makes the controller output the
            // pre-test brake value. For example, brake 20 and start gain 500 give an offset of
            // -40, and (0 + 40) × 500 / 1000 = 20. The cast drops any fraction of the brake value.
            loadControlOffsetStart = -1000L * (long)Settings.Properties.Settings.Default.brakeValBeforeTest
             / Settings.Properties.Settings.Default.loadControlStartGain;
            #endregion
        }
        private double LoadSweepController(double RPM, double RPMoffset, double deltaT, double gain)
        {
            #region France Changes
            // The change in angular speed (rad/s) per second, times loadControlKd.
            double derivativeTerm = (RPM * 2 * Math.PI / 60 - previousRPM * 2 * Math.PI / 60) / deltaT * Settings.Properties.Settings.Default.loadControlKd;
            double p = (RPM - controllerStartRPM - RPMoffset) * gain / 1000 + derivativeTerm;
            #endregion
            p = Math.Min(100.0, p);
            p = Math.Max(0.0, p);
            return p;
        }
        public double CalcBrakeVal(double currentRPM, double targetRPM, double deltaT,
            bool loggingDelay, bool sweepOn, bool fixedBrakeOn)
        {
           
            // Fixed brake applies only while the previous output is at or below the after-run
            // force, and a stopped engine gets 0. It returns before previousRPM and
            // previousBrakeVal are updated.
            if (fixedBrakeOn && previousBrakeVal <= Settings.Properties.Settings.Default.brakeForceAfterRun)
            {
                if(currentRPM != 0) return Settings.Properties.Settings.Default.brakeForceAfterRun;
                else return 0;
            }
            double brakeVal = 0;

            if (loggingDelay)
            {
                #region France Changes
                if (Settings.Properties.Settings.Default.loadControlRegulatorStartEnabled)
                {
                    // Integral action on the start offset: time spent above the start RPM lowers
                    // the offset, which raises the brake output.
                    double iDiff = (currentRPM - Settings.Properties.Settings.Default.loadControlStartRPM) * Settings.Properties.Settings.Default.loadControlStartKi * deltaT;
                    loadControlOffsetStart = loadControlOffsetStart - iDiff;
                }
                brakeVal = LoadSweepController(currentRPM, loadControlOffsetStart, deltaT,
                    Settings.Properties.Settings.Default.loadControlStartGain);
                // Solves (RPM − start − offset) × gain / 1000 = brakeVal for the offset. The first
                // sweep step then starts from the brake value reached here instead of jumping.
                loadControlOffset = currentRPM - controllerStartRPM 
                    -1000*brakeVal / ScaleGain(Settings.Properties.Settings.Default.loadControlGain,
                    currentRPM);
                #endregion
            }
            else
            {
                double loadControlRate = ScaleSweepRate(Settings.Properties.Settings.Default.loadControlRateRPM, currentRPM);
                if (sweepOn)
                {
                    // Raising the offset by the scaled rate moves the RPM needed for any given
                    // brake value upward at that rate.
                    loadControlOffset += loadControlRate * deltaT;
                }
                double gain = ScaleGain( Settings.Properties.Settings.Default.loadControlGain,currentRPM);
                brakeVal = LoadSweepController(currentRPM, loadControlOffset, deltaT, gain);
            }
            
            previousRPM = currentRPM;
            previousBrakeVal = brakeVal;
            return brakeVal;
        }
        private double ScaleSweepRate(double sweepRate, double RPM)
        {
            if (Settings.Properties.Settings.Default.enableLoadControlScaling)
            {
                return sweepRate * DynoUtils.ScaleCurve(RPM, this.sweepRateScalingCurve);
            }
            return sweepRate;
        }
        private double ScaleGain(double gain, double RPM)
        {
            if (Settings.Properties.Settings.Default.enableLoadControlScaling)
            {
                return gain * DynoUtils.ScaleCurve(RPM, this.gainScalingCurve);
            }
            return gain;
        }
    }
}
