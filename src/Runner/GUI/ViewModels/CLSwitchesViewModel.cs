/*
 * Validates a dictionary of parsed command-line switches and then reshapes it in place for the
 * rest of the program. CheckDiscoveredSwitches runs CheckEachEntry over every key, which reports
 * each problem through the injected message box and sets ErrorInSwitches. It then either empties
 * the dictionary, reports a conflict, or rebuilds it in a fixed key order. ShowExceptionMessage is
 * a separate entry point that turns exceptions into dialogs. Dialogs raised through ShowError and
 * ShowException return MessageBoxResult.None when MessageBoxDep is not set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SystemInterface.Windows;
using Runner.Core;
using System.IO;
using System.Windows.Interop;

namespace Runner.GUI.ViewModels {
    public class CLSwitchesViewModel : ICLSwitchesViewModel {
        #region ICLSwitchesViewModel Members
        public IMessageBox MessageBoxDep {
            get;
            set;
        }
        /// <summary>
        /// Set to true by any failed check, including an unknown switch; nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool ErrorInSwitches {
            get;
            private set;
        }
        /// <summary>
        /// Every entry is checked before any structural decision, so all value errors are reported
        /// even if the dictionary is then cleared. Null input throws instead of being treated as
        /// empty.
        /// </summary>
        public void CheckDiscoveredSwitches(Dictionary<string, string[]> switches) {
            if (switches == null) {
                throw new ArgumentException("switches passed null.");
            }
            CheckEachEntry(switches);
            // Without the project file key "arg0" the dictionary is emptied, so callers see no
            // switches at all.
            if (!switches.Keys.Contains("arg0")) {
                switches.Clear();
            } else if (switches.ContainsKey("run") && switches.ContainsKey("run_selected")) {
                // The two run modes exclude each other; here the dictionary is left unchanged and
                // unordered, with ErrorInSwitches set.
                ShowError("'--run' and '--run_selected' cannot both be specified simultaneously.");
            } else {
                ReorderCommands(switches);
            }
        }
        /// <summary>
        /// Rebuilds the dictionary in a fixed insertion order: arg0, the run-target switches, the
        /// filters, then run_selected or run. Keys not listed, such as exit_on_esc or an unknown
        /// switch, are dropped; exit_on_esc has already taken effect in CheckEachEntry. For
        /// example, keys {run, glob, arg0} come out as {arg0, glob, run}.
        /// </summary>
        private static void ReorderCommands(Dictionary<string, string[]> switches) {
            // The copy is needed because the original is cleared before entries are re-added from
            // it.
            var copy = new Dictionary<string, string[]>(switches);
            switches.Clear();
            // arg0 is present because the caller checked for it before choosing this branch.
            switches.Add("arg0", copy["arg0"]);
            if (copy.ContainsKey("run_on_ghost")) { switches.Add("run_on_ghost", copy["run_on_ghost"]); }
            if (copy.ContainsKey("run_on_simulator")) { switches.Add("run_on_simulator", copy["run_on_simulator"]); }
            if (copy.ContainsKey("xml_report")) { switches.Add("xml_report", copy["xml_report"]); }
            if (copy.ContainsKey("glob")) { switches.Add("glob", copy["glob"]); }
            if (copy.ContainsKey("target")) { switches.Add("target", copy["target"]); }
            if (copy.ContainsKey("variant")) { switches.Add("variant", copy["variant"]); }
            if (copy.ContainsKey("platform")) { switches.Add("platform", copy["platform"]); }
            if (copy.ContainsKey("run_selected")) { switches.Add("run_selected", copy["run_selected"]); }
            if (copy.ContainsKey("run")) { switches.Add("run", copy["run"]); }
        }
        /// <summary>
        /// Reports every problem without stopping, so one pass can show several dialogs. Each case
        /// reads only the first element of the value array.
        /// </summary>
        private void CheckEachEntry(Dictionary<string, string[]> switches) {
            foreach (var entry in switches) {
                switch (entry.Key) {
                    case "arg0": {
                            string fileName = entry.Value[0];
                            if (!File.Exists(fileName)) {
                                ShowError("File '" + fileName + "' could not be found.");
                            }
                            break;
                        }
                    case "run": {
                            break;
                        }
                    case "run_selected": {
                            break;
                        }
                    case "run_on_ghost": {
                            if (!Boolean.TryParse(entry.Value[0], out _)) {
                                ShowError("Invalid value ('" + entry.Value[0] + "') for run_on_ghost. Valid values = true/false.");
                            }
                            break;
                        }
                    case "run_on_simulator": {
                            if (!Boolean.TryParse(entry.Value[0], out _)) {
                                ShowError("Invalid value ('" + entry.Value[0] + "') for run_on_simulator. Valid values = true/false.");
                            }
                            break;
                        }
                    // Path.GetInvalidFileNameChars covers file name characters only, so a value
                    // containing a directory separator is reported as illegal too.
                    case "xml_report": {
                            string fileName = entry.Value[0];
                            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) > -1) {
                                ShowError("XML file name contains illegal characters ('" + fileName + "').");
                            }
                            break;
                        }
                    // The only case with a side effect: it sets the global preference at once,
                    // whether or not other switches fail.
                    case "exit_on_esc": {
                            Preferences.Exit_On_Escape = true;
                            break;
                        }
                    // For the four filter switches only a null or empty value is an error; any
                    // other text is accepted as is.
                    case "glob": {
                            string value = entry.Value[0];
                            if (string.IsNullOrEmpty(value)) {
                                ShowError("No value passed for glob.");
                            }
                            break;
                        }
                    case "target": {
                            string value = entry.Value[0];
                            if (string.IsNullOrEmpty(value)) {
                                ShowError("No value passed for target.");
                            }
                            break;
                        }
                    case "variant": {
                            string value = entry.Value[0];
                            if (string.IsNullOrEmpty(value)) {
                                ShowError("No value passed for variant.");
                            }
                            break;
                        }
                    case "platform": {
                            string value = entry.Value[0];
                            if (string.IsNullOrEmpty(value)) {
                                ShowError("No value passed for platform.");
                            }
                            break;
                        }
                    // An unknown key shows the full usage text as an information dialog rather
                    // than an error, yet still sets ErrorInSwitches.
                    default: {
                            MessageBoxDep.Show("Invalid switch: '" + entry.Key + "'. Usage Information:" + Environment.NewLine + Environment.NewLine + _usageInfo, "Usage Information", MessageBoxButton.OK, MessageBoxImage.Information);
                            ErrorInSwitches = true;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// All validation errors pass through here, which sets the error flag before showing
        /// anything.
        /// </summary>
        private MessageBoxResult ShowError(string message) {
            return ShowError(message, "Error");
        }
        private MessageBoxResult ShowError(string message, string title) {
            ErrorInSwitches = true;
            return ShowException(message, title);
        }
        /// <summary>
        /// Shows a dialog without touching ErrorInSwitches, so ShowExceptionMessage can report
        /// runtime exceptions without marking the switches as bad.
        /// </summary>
        private MessageBoxResult ShowException(string message, string title) {
            if (MessageBoxDep != null) {
                return MessageBoxDep.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Hand);
            } else {
                return MessageBoxResult.None;
            }
        }
        /// <summary>
        /// The listed exception types are shown with their message alone under "Error"; any other
        /// exception is shown as "Fatal Error" with its stack trace appended.
        /// </summary>
        public void ShowExceptionMessage(Exception ex) {
            if (ex is RunnerCoreException || ex is NotImplementedException || ex is DalrotroCore.InvalidDalrotroException) {
                ShowException(ex.Message, "Error");
            } else { //The rest are fatal, e.g. unanticipated exceptions with stack traces etc
                string msg = "Message: " + ex.Message + Environment.NewLine + "At: " + ex.StackTrace + Environment.NewLine;
                ShowException(msg, "Fatal Error");
            }
        }
        #endregion
        #region Private helpers
        /// <summary>
        /// Shown after an unknown switch; tabs and padding line the switch names up with their
        /// descriptions.
        /// </summary>
        private string _usageInfo = "<project file>\tProject file to run tests." + Environment.NewLine +
                                    "--run\t\tRuns All tests" + Environment.NewLine +
                                    "--run_selected\tRuns tests based upon last selected scope." + Environment.NewLine +
                                    "--run_on_ghost\tRun ghost executables." + Environment.NewLine +
                                    "--run_on_simulator\tRun simulator executables." + Environment.NewLine +
                                    "--xml_report=<file>\tSave results in nUnit compatible format in <file>" + Environment.NewLine +
                                    "--exit_on_esc\tShuts down the application when the Esc Key is pressed." + Environment.NewLine + Environment.NewLine +
                                    "Test Filtering: (combinations are also supported)" + Environment.NewLine +
                                    "--target    = <name>  : Runs tests for the 'name'd target" + Environment.NewLine +
                                    "--variant   = <name>  : Runs tests for the 'name'd variant" + Environment.NewLine +
                                    "--platform  = <name>  : Runs tests for the 'name'd platform" + Environment.NewLine +
                                    "--glob      = <value> : Runs tests which match the given <value>." + Environment.NewLine;
        #endregion
    }
}
