namespace Settings.Properties {
    
    
    /// <summary>
    /// The dyno's user settings, shared by the data connection and the plug-ins. The defaults
    /// describe a plain two-brake PWM dyno: gear ratio 1, brakes 1 and 2 attached, RPM sensors 1
    /// and 2 each driving its own brake.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Metric")]
        public string UnitSelection {
            get {
                return ((string)(this["UnitSelection"]));
            }
            set {
                this["UnitSelection"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("kW")]
        public string powerSelection {
            get {
                return ((string)(this["powerSelection"]));
            }
            set {
                this["powerSelection"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float gearRatio {
            get {
                return ((float)(this["gearRatio"]));
            }
            set {
                this["gearRatio"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool advancedGearRatioEnabled {
            get {
                return ((bool)(this["advancedGearRatioEnabled"]));
            }
            set {
                this["advancedGearRatioEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int primaryDrivenWheelsIndex {
            get {
                return ((int)(this["primaryDrivenWheelsIndex"]));
            }
            set {
                this["primaryDrivenWheelsIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool fourBrakes {
            get {
                return ((bool)(this["fourBrakes"]));
            }
            set {
                this["fourBrakes"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool physicallyLinkedBrakes {
            get {
                return ((bool)(this["physicallyLinkedBrakes"]));
            }
            set {
                this["physicallyLinkedBrakes"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1921")]
        public int sensorAndBrakeConfig {
            get {
                return ((int)(this["sensorAndBrakeConfig"]));
            }
            set {
                this["sensorAndBrakeConfig"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1921")]
        public int sensorAndBrakeConfig2 {
            get {
                return ((int)(this["sensorAndBrakeConfig2"]));
            }
            set {
                this["sensorAndBrakeConfig2"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int rpm1FunctionIndex {
            get {
                return ((int)(this["rpm1FunctionIndex"]));
            }
            set {
                this["rpm1FunctionIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int rpm2FunctionIndex {
            get {
                return ((int)(this["rpm2FunctionIndex"]));
            }
            set {
                this["rpm2FunctionIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int rpm3FunctionIndex {
            get {
                return ((int)(this["rpm3FunctionIndex"]));
            }
            set {
                this["rpm3FunctionIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int rpm4FunctionIndex {
            get {
                return ((int)(this["rpm4FunctionIndex"]));
            }
            set {
                this["rpm4FunctionIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LoadCellDyno")]
        public string dynoType {
            get {
                return ((string)(this["dynoType"]));
            }
            set {
                this["dynoType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool compensateForBrakeMOI {
            get {
                return ((bool)(this["compensateForBrakeMOI"]));
            }
            set {
                this["compensateForBrakeMOI"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double drumInertia {
            get {
                return ((double)(this["drumInertia"]));
            }
            set {
                this["drumInertia"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double drumInertia2 {
            get {
                return ((double)(this["drumInertia2"]));
            }
            set {
                this["drumInertia2"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double drumInertia3 {
            get {
                return ((double)(this["drumInertia3"]));
            }
            set {
                this["drumInertia3"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double drumInertia4 {
            get {
                return ((double)(this["drumInertia4"]));
            }
            set {
                this["drumInertia4"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double driveTrain1MOI {
            get {
                return ((double)(this["driveTrain1MOI"]));
            }
            set {
                this["driveTrain1MOI"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double driveTrain2MOI {
            get {
                return ((double)(this["driveTrain2MOI"]));
            }
            set {
                this["driveTrain2MOI"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double driveTrain3MOI {
            get {
                return ((double)(this["driveTrain3MOI"]));
            }
            set {
                this["driveTrain3MOI"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double driveTrain4MOI {
            get {
                return ((double)(this["driveTrain4MOI"]));
            }
            set {
                this["driveTrain4MOI"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double envCorrectionFactor {
            get {
                return ((double)(this["envCorrectionFactor"]));
            }
            set {
                this["envCorrectionFactor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool applyEnvCorrToBothEngineAndWheelNumbers {
            get {
                return ((bool)(this["applyEnvCorrToBothEngineAndWheelNumbers"]));
            }
            set {
                this["applyEnvCorrToBothEngineAndWheelNumbers"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int numberOfEGTs {
            get {
                return ((int)(this["numberOfEGTs"]));
            }
            set {
                this["numberOfEGTs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("EGT1")]
        public string egtChannelNames {
            get {
                return ((string)(this["egtChannelNames"]));
            }
            set {
                this["egtChannelNames"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double brakeUpdateFreq {
            get {
                return ((double)(this["brakeUpdateFreq"]));
            }
            set {
                this["brakeUpdateFreq"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double brakeValBeforeTest {
            get {
                return ((double)(this["brakeValBeforeTest"]));
            }
            set {
                this["brakeValBeforeTest"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double brakeForceAfterRun {
            get {
                return ((double)(this["brakeForceAfterRun"]));
            }
            set {
                this["brakeForceAfterRun"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double Kp {
            get {
                return ((double)(this["Kp"]));
            }
            set {
                this["Kp"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double Ki {
            get {
                return ((double)(this["Ki"]));
            }
            set {
                this["Ki"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double Kd {
            get {
                return ((double)(this["Kd"]));
            }
            set {
                this["Kd"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool enablePIDScaling {
            get {
                return ((bool)(this["enablePIDScaling"]));
            }
            set {
                this["enablePIDScaling"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool scalePIDvsEngineRPM {
            get {
                return ((bool)(this["scalePIDvsEngineRPM"]));
            }
            set {
                this["scalePIDvsEngineRPM"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PIDScalingCurve {
            get {
                return ((string)(this["PIDScalingCurve"]));
            }
            set {
                this["PIDScalingCurve"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public double loadControlStartRPM {
            get {
                return ((double)(this["loadControlStartRPM"]));
            }
            set {
                this["loadControlStartRPM"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double loadControlStartGain {
            get {
                return ((double)(this["loadControlStartGain"]));
            }
            set {
                this["loadControlStartGain"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double loadControlStartKi {
            get {
                return ((double)(this["loadControlStartKi"]));
            }
            set {
                this["loadControlStartKi"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool loadControlRegulatorStartEnabled {
            get {
                return ((bool)(this["loadControlRegulatorStartEnabled"]));
            }
            set {
                this["loadControlRegulatorStartEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double loadControlGain {
            get {
                return ((double)(this["loadControlGain"]));
            }
            set {
                this["loadControlGain"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double loadControlKd {
            get {
                return ((double)(this["loadControlKd"]));
            }
            set {
                this["loadControlKd"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double loadControlRateRPM {
            get {
                return ((double)(this["loadControlRateRPM"]));
            }
            set {
                this["loadControlRateRPM"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool enableLoadControlScaling {
            get {
                return ((bool)(this["enableLoadControlScaling"]));
            }
            set {
                this["enableLoadControlScaling"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string gainScalingCurve {
            get {
                return ((string)(this["gainScalingCurve"]));
            }
            set {
                this["gainScalingCurve"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string sweepRateScalingCurve {
            get {
                return ((string)(this["sweepRateScalingCurve"]));
            }
            set {
                this["sweepRateScalingCurve"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public double brakeSweepStartRPM {
            get {
                return ((double)(this["brakeSweepStartRPM"]));
            }
            set {
                this["brakeSweepStartRPM"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("6000")]
        public double brakeSweepEndRPM {
            get {
                return ((double)(this["brakeSweepEndRPM"]));
            }
            set {
                this["brakeSweepEndRPM"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double brakeSweepStartBrake {
            get {
                return ((double)(this["brakeSweepStartBrake"]));
            }
            set {
                this["brakeSweepStartBrake"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double brakeSweepSweepRate {
            get {
                return ((double)(this["brakeSweepSweepRate"]));
            }
            set {
                this["brakeSweepSweepRate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool brakeSweepRpmMode {
            get {
                return ((bool)(this["brakeSweepRpmMode"]));
            }
            set {
                this["brakeSweepRpmMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double brakePercentSweepRate {
            get {
                return ((double)(this["brakePercentSweepRate"]));
            }
            set {
                this["brakePercentSweepRate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20000")]
        public uint PWMPeriod {
            get {
                return ((uint)(this["PWMPeriod"]));
            }
            set {
                this["PWMPeriod"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double minDuty {
            get {
                return ((double)(this["minDuty"]));
            }
            set {
                this["minDuty"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double maxDuty {
            get {
                return ((double)(this["maxDuty"]));
            }
            set {
                this["maxDuty"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool invertPWM {
            get {
                return ((bool)(this["invertPWM"]));
            }
            set {
                this["invertPWM"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ydPowerSupply {
            get {
                return ((bool)(this["ydPowerSupply"]));
            }
            set {
                this["ydPowerSupply"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public double ydPowerMaxVoltage {
            get {
                return ((double)(this["ydPowerMaxVoltage"]));
            }
            set {
                this["ydPowerMaxVoltage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double analogMinVoltage {
            get {
                return ((double)(this["analogMinVoltage"]));
            }
            set {
                this["analogMinVoltage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double analogMaxVoltage {
            get {
                return ((double)(this["analogMaxVoltage"]));
            }
            set {
                this["analogMaxVoltage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public uint totalSteps {
            get {
                return ((uint)(this["totalSteps"]));
            }
            set {
                this["totalSteps"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public uint maxStepperFreq {
            get {
                return ((uint)(this["maxStepperFreq"]));
            }
            set {
                this["maxStepperFreq"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public uint maxStepperAccl {
            get {
                return ((uint)(this["maxStepperAccl"]));
            }
            set {
                this["maxStepperAccl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool obdEnabled {
            get {
                return ((bool)(this["obdEnabled"]));
            }
            set {
                this["obdEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string obdPort {
            get {
                return ((string)(this["obdPort"]));
            }
            set {
                this["obdPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string mathChannelEquations {
            get {
                return ((string)(this["mathChannelEquations"]));
            }
            set {
                this["mathChannelEquations"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string dynoPort1 {
            get {
                return ((string)(this["dynoPort1"]));
            }
            set {
                this["dynoPort1"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string dynoPort2 {
            get {
                return ((string)(this["dynoPort2"]));
            }
            set {
                this["dynoPort2"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Aux1,V,UNUSED*Aux2,V,UNUSED*Aux3,V,UNUSED*Aux4,V,UNUSED*Aux5,V,UNUSED*Aux6,V,UNUSED*Aux7,V,UNUSED*Aux8,V,UNUSED*")]
        public string auxSetup {
            get {
                return ((string)(this["auxSetup"]));
            }
            set {
                this["auxSetup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RPM1,rpm,AUTO*RPM2,rpm,AUTO*RPM3,rpm,UNUSED*RPM4,rpm,UNUSED*")]
        public string rpmSetup {
            get {
                return ((string)(this["rpmSetup"]));
            }
            set {
                this["rpmSetup"] = value;
            }
        }
    }
}
