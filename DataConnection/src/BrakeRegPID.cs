using System;
using ZedGraph;

namespace DataConnection
{
    public class BrakeRegPID
    {
        public double rawPID;
        private PointPairList PIDScalingCurve;
        /// <summary>
        /// Re-read in Init, which also stops Ki from being zero.
        /// </summary>
        private double Kp = (double)Settings.Properties.Settings.Default.Kp;
        private double Ki = (double)Settings.Properties.Settings.Default.Ki;
        private double Kd = (double)Settings.Properties.Settings.Default.Kd;

        private double previousRPM;
        private double integratedError;
        private double previousError;
        private double previousBrakeVal;
        public double TargetRPM;
        public double RPMError;
        public double KpTimesError;
        public double KiTimesIntegratedError;
        public double KdTimesDErrorDt;

        private double ScalePID(double K, double RPM)
        {
            if ((bool)Settings.Properties.Settings.Default.enablePIDScaling)
            {
                if ((bool)Settings.Properties.Settings.Default.scalePIDvsEngineRPM)
                {
                    return K * DynoUtils.ScaleCurve(RPM, this.PIDScalingCurve);
                }
                else
                {
                    return K * DynoUtils.ScaleCurve(RPM / (double)Settings.Properties.Settings.Default.gearRatio, this.PIDScalingCurve);
                }
            }
            return K;
        }

        public void Init(double currentRPM)
        {
            this.Kp = (double)Settings.Properties.Settings.Default.Kp;
            this.Ki = Settings.Properties.Settings.Default.Ki;
            if (Ki == 0)
            {
                // Ki must be nonzero because the integrator is seeded by dividing by Ki.
                Ki = 1e-3;
            }
            this.Kd = (double)Settings.Properties.Settings.Default.Kd;
            this.PIDScalingCurve = DynoUtils.StringToCurve(Settings.Properties.Settings.Default.PIDScalingCurve);
            #region France Changes
            this.previousRPM = currentRPM;
            #endregion
            this.integratedError = (double)Settings.Properties.Settings.Default.brakeValBeforeTest
                / this.Ki;
            this.previousError = 0.0;
            this.previousBrakeVal = 0.0;
            this.TargetRPM = 0.0;
        }
        public double CalcBrakeVal(double currentRPM, double targetRPM, double deltaT, bool logginDelay, bool sweepOn, bool fixedBrakeOn)
        {
            #region France Changes
            // The fixed after-run brake is used only if the last output did not exceed it; at zero
            // RPM it returns 0.
            if (fixedBrakeOn && previousBrakeVal <= (double)Settings.Properties.Settings.Default.brakeForceAfterRun)
            {
                if (currentRPM != 0) return (double)Settings.Properties.Settings.Default.brakeForceAfterRun;
                else return 0;
            }
            #endregion
            // All errors are in rad/s; the RPM error output below converts back.
            double ld = currentRPM * 2 * Math.PI / 60;
            double pd = previousRPM * 2.0 * 3.1415926535897931 / 60.0;
            double td = targetRPM * 2.0 * 3.1415926535897931 / 60.0;
            double rd = ld - td;
            // A zero or over one second step would make the derivative meaningless, so the output
            // is 0 and no state is updated.
            if (deltaT == 0 || Math.Abs(deltaT) > 1)
            {
                return 0.0;
            }
            
            double qd = (ld - pd) / deltaT;
            this.integratedError += rd * deltaT;
            #region France Changes
            double pidP = ScalePID(this.Kp, currentRPM);
            double pidI = ScalePID(this.Ki, currentRPM);
            double pidD = ScalePID(this.Kd, currentRPM);
            #endregion
            double pid = pidP * rd + pidI * this.integratedError + pidD * qd;
            this.previousError = rd;
            // A zero target means regulation is off: the output and integrator are cleared each
            // call.
            if (td == 0.0)
            {
                pid = 0.0;
                this.integratedError = 0.0;
                this.previousError = 0.0;
            }
            // rawPID keeps the unclamped value for display.
            this.rawPID = pid;
            #region France Changes
            if (pid < 0.0) /// THIS IS NOT THE INTEGRATOR WIND UP PREVENTION. THIS IS THE CALPABILITY OF THE DYNO
            {
                pid = 0.0;
                // Undoes this step's integration only when it pushed further below the limit.
                if (rd * deltaT < 0.0)
                { /// THIS IS THE INTEGRATOR WIND UP PREVENTION
                    this.integratedError -= rd * deltaT;
                }
            }
            if (pid > 100.0) /// THIS IS NOT THE INTEGRATOR WIND UP PREVENTION. THIS IS THE CALPABILITY OF THE DYNO
            {
                pid = 100.0;
                if (rd * deltaT > 0.0)
                { /// THIS IS THE INTEGRATOR WIND UP PREVENTION
                    this.integratedError -= rd * deltaT;
                }
            }
            #endregion
            this.previousBrakeVal = pid;
            // Exposed terms are rounded through float for display.
            this.TargetRPM = (float)targetRPM;
            this.RPMError = (float)(rd * 60.0 / 6.283185307179586);
            this.KpTimesError = (float)(pidP * rd);
            this.KiTimesIntegratedError = (float)(pidI * this.integratedError);
            this.KdTimesDErrorDt = (float)(pidD * qd);
            this.previousRPM = currentRPM;
            return pid;
        }
    }
}
