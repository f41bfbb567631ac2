/*
 * Runs a PID controller on engine angular speed in rad/s and returns a brake value clamped to
 * 0–100 that rises when the engine runs faster than the target. Init must be called first to load
 * the gains and scaling curve and to preset the integrator. Each CalcBrakeVal call then updates
 * the integrator and the previous RPM. Besides the returned value, it leaves the unclamped output
 * and each term's contribution in public fields.
 */
using System;
using ZedGraph;

namespace DataConnection
{
    public class BrakeRegPID
    {
        public double rawPID;
        private PointPairList PIDScalingCurve;
        private double Kp = Settings.Properties.Settings.Default.Kp;
        private double Ki = Settings.Properties.Settings.Default.Ki;
        private double Kd = Settings.Properties.Settings.Default.Kd;

        private double previousRPM;
        private double integratedError;
        private double previousError;
        private double previousBrakeVal;
        public double TargetRPM;
        public double RPMError;
        public double KpTimesError;
        public double KiTimesIntegratedError;
        public double KdTimesDErrorDt;

        /// <summary>
        /// When scaling is enabled, multiplies a gain by the scaling curve's factor. The factor is
        /// read at engine RPM, or at RPM divided by the gear ratio.
        /// </summary>
        private double ScalePID(double K, double RPM)
        {
            if (Settings.Properties.Settings.Default.enablePIDScaling)
            {
                if (Settings.Properties.Settings.Default.scalePIDvsEngineRPM)
                {
                    return K * DynoUtils.ScaleCurve(RPM, this.PIDScalingCurve);
                }
                else
                {
                    return K * DynoUtils.ScaleCurve(RPM / Settings.Properties.Settings.Default.gearRatio, this.PIDScalingCurve);
                }
            }
            return K;
        }

        public void Init(double currentRPM)
        {
            this.Kp = Settings.Properties.Settings.Default.Kp;
            this.Ki = Settings.Properties.Settings.Default.Ki;
            if (Ki == 0)
            {
                // Stops the integrator preset below from dividing by zero.
                Ki = 1e-3;
            }
            this.Kd = Settings.Properties.Settings.Default.Kd;
            this.PIDScalingCurve = DynoUtils.StringToCurve(Settings.Properties.Settings.Default.PIDScalingCurve);
            #region France Changes
            this.previousRPM = currentRPM;
            #endregion
            this.integratedError = Settings.Properties.Settings.Default.brakeValBeforeTest
                / this.Ki;
            this.previousError = 0.0;
            this.previousBrakeVal = 0.0;
            this.TargetRPM = 0.0;
        }
        public double CalcBrakeVal(double currentRPM, double targetRPM, double deltaT, bool loggingDelay, bool sweepOn, bool fixedBrakeOn)
        {
            #region France Changes
            if (fixedBrakeOn && previousBrakeVal <= Settings.Properties.Settings.Default.brakeForceAfterRun)
            {
                if (currentRPM != 0) return Settings.Properties.Settings.Default.brakeForceAfterRun;
                else return 0;
            }
            #endregion
            double currentSpeed = currentRPM * 2 * Math.PI / 60;
            double previousSpeed = previousRPM * 2.0 * Math.PI / 60.0;
            double targetSpeed = targetRPM * 2.0 * Math.PI / 60.0;
            double error = currentSpeed - targetSpeed;
            // A zero or over-one-second step returns 0 and leaves all state, previousRPM included,
            // unchanged.
            if (deltaT == 0 || Math.Abs(deltaT) > 1)
            {
                return 0.0;
            }
            
            // The derivative uses the change in measured speed, not in error, so a jump in target
            // RPM adds no spike.
            double dErrorDt = (currentSpeed - previousSpeed) / deltaT;
            this.integratedError += error * deltaT;
            #region France Changes
            double pidP = ScalePID(this.Kp, currentRPM);
            double pidI = ScalePID(this.Ki, currentRPM);
            double pidD = ScalePID(this.Kd, currentRPM);
            #endregion
            double pid = pidP * error + pidI * this.integratedError + pidD * dErrorDt;
            this.previousError = error;
            // Clearing the integrator here means a later nonzero target starts integrating from
            // zero instead of from the preset.
            if (targetSpeed == 0.0)
            {
                pid = 0.0;
                this.integratedError = 0.0;
                this.previousError = 0.0;
            }
            this.rawPID = pid;
            #region France Changes
            if (pid < 0.0) /// THIS IS NOT THE INTEGRATOR WIND UP PREVENTION. THIS IS THE CALPABILITY OF THE DYNO
            {
                pid = 0.0;
                // When clamped, this step's integration is undone if it pushed further past the
                // limit. This stops the integral from growing while the output is saturated.
                if (error * deltaT < 0.0)
                { /// THIS IS THE INTEGRATOR WIND UP PREVENTION
                    this.integratedError -= error * deltaT;
                }
            }
            if (pid > 100.0) /// THIS IS NOT THE INTEGRATOR WIND UP PREVENTION. THIS IS THE CALPABILITY OF THE DYNO
            {
                pid = 100.0;
                if (error * deltaT > 0.0)
                { /// THIS IS THE INTEGRATOR WIND UP PREVENTION
                    this.integratedError -= error * deltaT;
                }
            }
            #endregion
            this.previousBrakeVal = pid;
            this.TargetRPM = (float)targetRPM;
            // Reported values are cut to float precision, and the error is converted back from
            // rad/s to RPM.
            this.RPMError = (float)(error * 60.0 / (2 * Math.PI));
            this.KpTimesError = (float)(pidP * error);
            this.KiTimesIntegratedError = (float)(pidI * this.integratedError);
            this.KdTimesDErrorDt = (float)(pidD * dErrorDt);
            this.previousRPM = currentRPM;
            return pid;
        }
    }
}
