/*
 * Provides user-defined math channels as a plugin data source. Each MathChannel turns a formula
 * containing quoted channel names into a C# expression, compiles it at run time with Roslyn into
 * an in-memory assembly, and evaluates it by reflection on every dyno data event, writing the
 * result into its exported connection. The MathChannels provider loads the formulas from settings
 * as name;equation;unit triples, keeps those that compile, and reports them through
 * OnConfigurationChange. After the table dialog is accepted, it rewrites the settings string.
 * Compiled formulas reach plugin channels by index, so the plugin list must keep its order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using DataConnection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;
using System.Threading;
using PluginContracts;

namespace MathChannels
{
    /// <summary>
    /// Holds one formula, its translated form and its compiled instance. math1 is the connection
    /// other code reads, and calculateChannel overwrites its y on every call.
    /// </summary>
    public class MathChannel
    {
        public string channelEquation { get; set; }

        /// <summary>
        /// C# expression produced by expandEquationString. embeddedCode splices it into source
        /// code, so it must be set before compiling.
        /// </summary>
        public string translatedChannelEquation;

        public PluginContracts.OnePlugInDataConnection math1 = new PluginContracts.OnePlugInDataConnection();

        /// <summary>
        /// obj and type are assigned only after a successful compile, and they are used only while
        /// validated is true.
        /// </summary>
        object obj;
        Type type;
        public bool validated;

        /// <summary>
        /// Shared by reference with the PleaseWait dialog running on its own thread.
        /// parseAndCheckChannel sets keepAlive to true before starting that thread and to false to
        /// end it.
        /// </summary>
        KeepAliveBool keepPleaseWaitWindowAlive = new KeepAliveBool(true);

        /// <summary>
        /// Defaults for a new channel: empty name, unit and formula, plotted on pane 1 against the
        /// second Y axis, with a gauge and noise filtering turned on.
        /// </summary>
        public MathChannel()
        {
            channelEquation = "";
            math1.name = "";
            math1.unit = "";
            math1.graphPane = 1;
            math1.isY2Axis = true;
            math1.showGaugeInRunWindow = true;
            math1.applyNoiseFiltering = true;
        }

        /// <summary>
        /// Wraps the translated expression in the return statement of
        /// DynamicCode.Channel.calculate. The parameters d and p are the names that
        /// expandEquationString's replacements refer to. The expression must convert to double, or
        /// compilation fails.
        /// </summary>
        string embeddedCode()
        {
            return @"
                using System;
                using PluginContracts;
                using DataConnection;
                using Settings;
                using System.Collections.Generic;

                namespace DynamicCode
                {
                    public class Channel
                    {
                        public double calculate(DynoDataConnection d, List<OnePlugInDataConnection> p)
                        {
                            return " + translatedChannelEquation + @";
                        }
                    }
                }";
        }

        /// <summary>
        /// Walks the text from one double quote to the next, copying everything outside quotes
        /// unchanged and replacing each quoted name. The eight built-in names become fields of
        /// d.polledDataSet; any other name becomes p[index].y for its position in
        /// allPluginConnections. Returns an empty string when a quoted name matches nothing, and
        /// the caller treats that as a parse error.
        /// </summary>
        public string expandEquationString(String sourceString, List<OnePlugInDataConnection> allPluginConnections)
        {
            string returnString = "";
            int openingQuoteLocation = 0;
            int channelNameLength = 0;

            Match openingQuote = Regex.Match(sourceString, "\"");
            while (openingQuote.Success)
            {
                
                openingQuoteLocation = openingQuote.Index;
                returnString += sourceString.Substring(0, openingQuoteLocation);

                int channelStringStart = openingQuoteLocation + 1;
                // Index of the closing quote within the remainder, which is also the name's
                // length. For "Engine RPM" * 2 + "Boost", the first quote is at 0 and the closing
                // one is 10 characters further on, so channel is Engine RPM.
                channelNameLength = (Regex.Match(sourceString.Substring(channelStringStart), "\"").Index);
                string channel = sourceString.Substring(channelStringStart, channelNameLength);
                switch (channel)
                {
                    case "Engine RPM":
                        returnString += "d.polledDataSet.engineRPM";
                        break;
                    case "Time stamp":
                        returnString += "d.polledDataSet.timeStamp";
                        break;
                    case "Wheel Power":
                        returnString += "d.polledDataSet.wheelHP.value";
                        break;
                    case "Wheel Torque":
                        returnString += "d.polledDataSet.wheelTorque.value";
                        break;
                    case "EGT":
                        returnString += "d.polledDataSet.EGT";
                        break;
                    case "Aux1":
                        returnString += "d.polledDataSet.aux1";
                        break;
                    case "Aux2":
                        returnString += "d.polledDataSet.aux2";
                        break;
                    case "Aux3":
                        returnString += "d.polledDataSet.aux3";
                        break;
                    default:
                        // Any name that is not built in is looked up in the plugin list. With
                        // Boost at index 1, the example becomes d.polledDataSet.engineRPM * 2 +
                        // p[1].y.
                        int ppos = allPluginConnections.FindIndex(x => x.name == channel);
                        if(ppos == -1)
                        {
                            return "";
                        }
                        returnString += "p[" + ppos.ToString() + "].y";
                        break;
                }

                // Drops the consumed prefix, the name and its closing quote. In the example this
                // skips 12 characters, leaving * 2 + "Boost" for the next pass.
                sourceString = sourceString.Substring(channelStringStart + channelNameLength + 1);

                openingQuote = Regex.Match(sourceString, "\"");
            }
            
            // Text after the last quoted name is appended as is, or the whole input if it
            // contained no quotes.
            returnString += sourceString;
            return returnString;
        }

        void pleaseWaitWindow()
        {
            // Runs on the helper thread started by parseAndCheckChannel. ShowDialog blocks that
            // helper thread, not the caller.
            PleaseWait p = new PleaseWait(keepPleaseWaitWindowAlive);
            p.ShowDialog();
        }

        /// <summary>
        /// Translates, compiles and loads the formula, returning true only when every step
        /// succeeds. On either kind of failure it shows a message box and leaves validated, obj,
        /// type and channelEquation as they were.
        /// </summary>
        public bool parseAndCheckChannel(string equation, List<PluginContracts.OnePlugInDataConnection> allPluginConnections)
        {
            translatedChannelEquation = expandEquationString(equation, allPluginConnections);
            // An empty translation comes from an unknown quoted name or an empty formula; in
            // either case no compile is attempted.
            if(translatedChannelEquation == "")
            {
                System.Windows.Forms.MessageBox.Show("Syntax error: " + equation, "Math channel parse error"); ;
                return false;
            }

            // Set before the thread starts. Both compile outcomes below clear it before returning,
            // and so does the finally when the compile throws.
            keepPleaseWaitWindowAlive.keepAlive = true;
            Thread pleaseWaitThread = new Thread(pleaseWaitWindow);
            pleaseWaitThread.Start();
            // The window closes however the compile ends, also when it throws.
            try
            {
 
                SyntaxTree mathChannelSyntaxTree = CSharpSyntaxTree.ParseText(embeddedCode());
                // A random assembly name, so each compile gets a name of its own.
                string fileName = System.IO.Path.GetRandomFileName();
                // References the core library plus the DLLs needed by the generated code's using
                // directives. Those files are taken from the current working directory and must be
                // present there.
                var compilation = CSharpCompilation.Create(fileName,
                                                        syntaxTrees: new[] { mathChannelSyntaxTree },
                                                        references: new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
                                                                            MetadataReference.CreateFromFile(typeof(System.Linq.Enumerable).Assembly.Location),
                                                                            MetadataReference.CreateFromFile(System.Environment.CurrentDirectory + "\\DynoDataConnection.dll"),
                                                                            MetadataReference.CreateFromFile(System.Environment.CurrentDirectory + "\\PluginContracts.dll"),
                                                                            MetadataReference.CreateFromFile(System.Environment.CurrentDirectory + "\\Settings.dll"),
                                                                            MetadataReference.CreateFromFile(System.Environment.CurrentDirectory + "\\System.Collections.dll")
                                                                        },
                                                        options: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

                EmitResult result;

                using (var ms = new MemoryStream())
                {
                    result = compilation.Emit(ms);

                    if (!result.Success)
                    {
                        // Collects only errors and warnings promoted to errors. Each message is
                        // followed by a period and a newline.
                        IEnumerable<Diagnostic> failures = result.Diagnostics.Where(diagnostic =>
                            diagnostic.IsWarningAsError ||
                            diagnostic.Severity == DiagnosticSeverity.Error);

                        string messages = "";

                        foreach (Diagnostic diagnostic in failures)
                        {
                            messages += diagnostic.GetMessage().ToString() + ".\n";
                        }

                    
                        // The window is gone before this thread shows anything: Mono's Windows Forms
                        // cannot run windows on two threads at once.
                        keepPleaseWaitWindowAlive.keepAlive = false;
                        // The thread is joined here as well. The join in finally then returns at
                        // once, because the thread has already ended.
                        pleaseWaitThread.Join();
                        System.Windows.Forms.MessageBox.Show("Error in formula: \n" + messages, "Syntax error");
                        return false;
                    }
                    else
                    {
                        ms.Seek(0, SeekOrigin.Begin);
                        // Loads the emitted bytes as a new assembly, so each successful check
                        // loads one more assembly.
                        Assembly assembly = Assembly.Load(ms.ToArray());

                        // This name must match the namespace and class written in embeddedCode.
                        type = assembly.GetType("DynamicCode.Channel");
                        obj = Activator.CreateInstance(type);
                        validated = true;
                        // Stored only once it compiles, so a rejected formula keeps the channel's
                        // formula and its compiled code together.
                        channelEquation = equation;
                        keepPleaseWaitWindowAlive.keepAlive = false;

                        return true;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including both returns above, so the helper thread has ended
                // before the method returns.
                keepPleaseWaitWindowAlive.keepAlive = false;
                pleaseWaitThread.Join();
            }
        }

        /// <summary>
        /// Evaluates the compiled formula against the current dyno data and plugin list. Plugin
        /// indices inside the formula are positions in the list used at compile time. A channel
        /// that is not validated reports 0.
        /// </summary>
        public void calculateChannel(DynoDataConnection dynoDataConnection, List<OnePlugInDataConnection> allPluginConnections )
        { 
            if (validated)
            {
                // Makes a reflection call on every evaluation; the double result is narrowed to
                // float for math1.y.
                double obj_result = (double)type.InvokeMember("calculate",
                    BindingFlags.InvokeMethod, null,
                    obj,
                    new object[] { dynoDataConnection, allPluginConnections });
                math1.y = (float)obj_result;
            }
            else
                math1.y = 0;
        }
    }

    /// <summary>
    /// A mutable flag wrapped in a class so that both threads see the same instance.
    /// </summary>
    public class KeepAliveBool
    {
        public KeepAliveBool(bool b)
        {
            keepAlive = b;
        }
        public bool keepAlive { get; set; }
    }

    /// <summary>
    /// Exported through MEF as an IDataIOProvider. data holds only the connections of channels that
    /// compiled.
    /// </summary>
    [Export(typeof(IDataIOProvider))]
    public class MathChannels : IDataIOProvider
    {
        private ToolStripMenuItem menuEntry = new ToolStripMenuItem();

        private List<OnePlugInDataConnection> data = new List<OnePlugInDataConnection>();

        private DynoDataConnection dynoDataConnection = null;

        /// <summary>
        /// Used both to compile and to evaluate each formula, so plugin indices stay consistent
        /// only if this same list keeps its order.
        /// </summary>
        private List<OnePlugInDataConnection> allPluginConnections = new List<OnePlugInDataConnection>();

        private List<MathChannel> mathChannels = new List<MathChannel>();

        public string name { get { return "Math channels plugin"; } }
        public string pluginDescription { get { return "This plugin provides math channels"; } }

        public string version { get { return "1.0"; } }

        public ToolStripMenuItem pluginMenuEntry { get { return menuEntry; } }

        public List<OnePlugInDataConnection> pluginDataConnections { get { return data; } }

        public event ConfigChangeEventHandler OnConfigurationChange;

        /// <summary>
        /// Subscribes to dyno data, then rebuilds the channel list from the stored string. For
        /// example, Sum;"Aux1" + "Aux2";V; splits into Sum, "Aux1" + "Aux2", V and an empty string,
        /// so only i = 0 runs; a trailing partial triple is ignored.
        /// </summary>
        public void initDynoDataConnection(DynoDataConnection d, List<OnePlugInDataConnection> allPlugins)
        {
            dynoDataConnection = d;
            dynoDataConnection.OnDynoDataReceived += new DynoDataReceivedEventHandler(this.DynoDataReceivedEventHandler);
            allPluginConnections = allPlugins;

            var split = Settings.Properties.Settings.Default.mathChannelEquations.Split(';');

            string str = "";
            // The stored string is cleared and then rebuilt only from entries that compile, so
            // formulas that fail here are dropped from settings.
            Settings.Properties.Settings.Default.mathChannelEquations = "";
            for (int i = 0; (i + 2) < split.Count(); i += 3)
            {
                MathChannel m = new MathChannel();
                var equation = split[i + 1];
                if (m.parseAndCheckChannel(equation, allPluginConnections))
                {
                    m.math1.name = split[i];
                    m.math1.unit = split[i + 2];
                    mathChannels.Add(m);
                    data.Add(m.math1);
                    str += m.math1.name + ";" + m.channelEquation + ";" + m.math1.unit + ";";
                }

            }

            Settings.Properties.Settings.Default.mathChannelEquations = str;

            // Listeners receive the list of compiled channels once loading has finished.
            if (OnConfigurationChange != null)
            {
                ConnectionChangeEventArgs ccEvent = new ConnectionChangeEventArgs();
                ccEvent.pluginDataConnections = pluginDataConnections;
                OnConfigurationChange(this, ccEvent);
            }

            // pluginName is stamped on each exported connection after the event has been raised.
            foreach (var channel in data)
            {
                channel.pluginName = name;
            }

        }

        /// <summary>
        /// Upgrade runs only while upgradeRequired is set, and the flag is then cleared so later
        /// constructions skip it. This flag belongs to this assembly's own settings, while
        /// mathChannelEquations belongs to the Settings assembly.
        /// </summary>
        public MathChannels()
        {
            if (global::MathChannels.Properties.Settings.Default.upgradeRequired)
            {
                global::MathChannels.Properties.Settings.Default.Upgrade();
                global::MathChannels.Properties.Settings.Default.upgradeRequired = false;
            }

            this.menuEntry.Name = "mathChannels";
            this.menuEntry.Text = "Math channels";
            this.menuEntry.Click += new System.EventHandler(menuItem_Click);
        }

        private void menuItem_Click(object sender, EventArgs e)
        {

            // The table dialog receives the mathChannels list itself, so any change it makes to
            // that list applies here directly.
            MathChannelTable table = new MathChannelTable(mathChannels, dynoDataConnection, allPluginConnections);
            table.ShowDialog();

            if (table.DialogResult == DialogResult.OK)
            {
                // Only validated channels are exported again, in list order.
                data.Clear();
                foreach (var m in mathChannels)
                {
                    if (m.validated)
                    {
                        data.Add(m.math1);
                    }
                }

                if (OnConfigurationChange != null)
                {
                    ConnectionChangeEventArgs ccEvent = new ConnectionChangeEventArgs();
                    ccEvent.pluginDataConnections = pluginDataConnections;
                    OnConfigurationChange(this, ccEvent);
                }

                // Every channel is written back, validated or not, in the same name;equation;unit;
                // format that initDynoDataConnection reads.
                string str = string.Empty;
                foreach(var m in mathChannels)
                {
                    str += m.math1.name + ";" + m.channelEquation + ";" + m.math1.unit + ";";
                }
                Settings.Properties.Settings.Default.mathChannelEquations = str;
            }

        }

        public void DynoDataReceivedEventHandler(object sender, OnDataReceivedEventArgs e)
        {
            // Recomputes every channel on each dyno data event, skipping null entries in the list.
            foreach(var m in mathChannels)
            {
                if(m != null)
                    m.calculateChannel(dynoDataConnection, allPluginConnections);
            }
        }

    }
}
