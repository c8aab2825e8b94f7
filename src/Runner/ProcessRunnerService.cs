/*
 * Loads script definitions from the configured scripts folder and runs one at a time as an
 * external process. RefreshScripts scans for definition files; Run writes the script's parameter
 * values as JSON to a file in a temp folder, substitutes placeholders in the argument list, and
 * starts a fresh ProcessRunner after aborting any run still in progress. The current runner is the
 * state shared by Run and Abort. The constructor loads scripts at once, so the preferences service
 * must already be usable when this is built.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Runner
{
    public class ProcessRunnerService : IProcessRunnerService
    {
        /// <summary>
        /// Each read returns a new collection copied from the internal list, so edits to it leave
        /// the stored scripts untouched and a later refresh does not show up in earlier copies.
        /// </summary>
        public ObservableCollection<Script> Scripts { get => new ObservableCollection<Script>(this.scripts); }

        private readonly string parametersJsonFileName = "parameters.json";
        private readonly string tempDirectory = "temp";
        /// <summary>
        /// A search pattern rather than a file name: it matches any file ending in
        /// .definition.json.
        /// </summary>
        private readonly string definitionFileName = "*.definition.json";

        private ObservableCollection<Script> scripts = [];
        private ObservableCollection<ProcessRunner> runners = [];
        private ProcessRunner runner;
        private ILoggerService logger;
        private ILanguageService languageService;
        private IPreferencesService preferencesService;

        public ProcessRunner Runner { get => this.runner; }
        public ReadOnlyObservableCollection<ProcessRunner> Runners;

        public ProcessRunnerService(
            ILoggerService logger,
            ILanguageService languageService,
            IPreferencesService preferencesService
        )
        {
            this.logger = logger;
            this.languageService = languageService;
            this.preferencesService = preferencesService;

            RefreshScripts();

            this.Runners = new ReadOnlyObservableCollection<ProcessRunner>(this.runners);
        }

        public void RefreshScripts()
        {
            // Cleared first so that an empty or missing scripts folder leaves no stale entries.
            this.scripts.Clear();
            if (this.preferencesService.Preferences.ScriptsDirectory == string.Empty || !Directory.Exists(this.preferencesService.Preferences.ScriptsDirectory))
            {
                return;
            }

            var files = Directory.GetFiles(this.preferencesService.Preferences.ScriptsDirectory, this.definitionFileName, SearchOption.AllDirectories);
            foreach (var file in files)
            {
                var script = JsonConvert.DeserializeObject<Script>(File.ReadAllText(file));
                // The absolute folder holding the definition file becomes the script's Directory,
                // which Run later passes to ProcessRunnerParameter together with the command.
                script.Directory = Path.GetDirectoryName(Path.GetFullPath(file));
                this.scripts.Add(script);
            }
        }

        public void Run(Script definition, IRunnerCallback<ProcessRunnerProgress, ProcessRunnerResult> callback)
        {
            // Only one runner is tracked, so an in-progress run is aborted before its reference is
            // replaced.
            if (this.runner != null)
            {
                if (this.runner.State == RunnerState.InProgress)
                {
                    this.logger.Debug("Try to abort process");
                    this.runner.Abort();
                }
            }

            if (!Directory.Exists(this.tempDirectory))
            {
                Directory.CreateDirectory(this.tempDirectory);
            }

            var parametersJson = getParametersJson(definition);
            // The relative temp folder is resolved against the current directory, and every run
            // overwrites the same parameters.json.
            var filepath = Path.Join(Environment.CurrentDirectory, this.tempDirectory, this.parametersJsonFileName);
            File.WriteAllText(filepath, parametersJson);

            // replace parameters
            var parsedArguments = this.getParsedArguments(definition, filepath, parametersJson);

            this.runner = new ProcessRunner();
            try
            {
                this.runner.Run(new ProcessRunnerParameter(definition.Directory, definition.Command, parsedArguments), callback);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.ToString());
                this.logger.Error(
                    $$"""
                    Failed to execute command: "{{definition.Command}}"
                    """
                    );

                // Startup failures are logged and still end with Finished on the callback, so
                // callers see completion either way.
                callback.Finished(new ProcessRunnerResult(1));
            }
        }

        public void Abort()
        {
            if (this.runner == null)
            {
                this.logger.Debug("runner == null, then return");
                return;
            }

            if (this.runner.State != RunnerState.InProgress)
            {
                this.logger.Debug("runner not in progress, then return");
                return;
            }

            this.logger.Debug("Try to abort process");
            this.runner.Abort();
        }

        /// <summary>
        /// Builds one JSON property per parameter, converting Value according to Type; JObject.Add
        /// throws if two parameters share a name. The result is compact, single-line JSON.
        /// </summary>
        private string getParametersJson(Script script)
        {
            var parametersJson = new JObject();
            foreach (var param in script.Parameters)
            {
                if (param.Type == "textarea")
                {
                    parametersJson.Add(param.Name, ((string)param.Value).Replace("\r\n", "\n"));
                }
                else if (param.Type == "files")
                {
                    // Splitting on Environment.NewLine and dropping empty entries means a trailing
                    // newline adds no item: "a\r\nb\r\n" on Windows gives ["a","b"].
                    var items = ((string)param.Value).Split(Environment.NewLine).ToList().FindAll(v => !string.IsNullOrEmpty(v));
                    parametersJson.Add(param.Name, JArray.FromObject(items));
                }
                else if (param.Type == "boolean")
                {
                    parametersJson.Add(param.Name, (bool)param.Value);
                }
                else if (param.Type == "select")
                {
                    parametersJson.Add(param.Name, (string)param.Value);
                }
                else if (param.Type == "directory")
                {
                    // Each pair of backslashes becomes a single one, so a path written with
                    // doubled separators is normalised.
                    parametersJson.Add(param.Name, ((string)param.Value).Replace("\\\\", "\\"));
                }
                else if (param.Type == "date")
                {
                    parametersJson.Add(param.Name, param.Value);
                }
                else if (param.Type == "int")
                {
                    // Goes through ToString so both numeric and string values parse; text that is
                    // not an integer throws FormatException.
                    parametersJson.Add(param.Name, int.Parse(param.Value.ToString()));
                }
                else
                {
                    parametersJson.Add(param.Name, param.Value);
                }
            }

            return parametersJson.ToString(Formatting.None);
        }

        /// <summary>
        /// Maps each argument on its own, and only an argument that is exactly a placeholder is
        /// replaced, so "--in={x}" passes through unchanged. Parameter names are checked before the
        /// two built-in placeholders, and duplicate parameter names make ToDictionary throw.
        /// </summary>
        private string[] getParsedArguments(Script definition, string parametersJsonFileName, string parametersJson) {
            var parameterValues = definition.Parameters.ToDictionary(p => "{" + p.Name + "}", p => p.Value);
            return definition.Arguments.Select(
                argument =>
                {
                    if (parameterValues.ContainsKey(argument))
                    {
                        // A null Value yields a null argument.
                        return (string)parameterValues[argument]?.ToString();
                    }
                    else if (argument == "{parametersJsonFileName}")
                    {
                        return parametersJsonFileName;
                    }
                    else if (argument == "{parametersJson}")
                    {
                        // Each double quote becomes three, e.g. {"a":1} turns into {"""a""":1}.
                        return parametersJson.Replace("\"", "\"\"\"");
                    }
                    else
                    {
                        return argument;
                    }
                }
            ).ToArray();
        }
    }
}
