/*
 * Tests the script runner's service, main window and dialogs against real files. Each test writes
 * shell scripts and JSON definitions into a temporary scripts folder named in a preferences file,
 * then builds the services on those preferences. ProcessRunnerService lists the definitions and
 * runs them as processes, reporting to a Recorder whose events let a test wait for a run to start
 * or end. The main window is driven through its commands, and the About dialog through a
 * DialogRecorder. Each wait has a 10 s limit, so a hung run fails instead of blocking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Prism.Services.Dialogs;
using Runner;
using Runner.ViewModels;
using Xunit;

namespace Tests.ScriptRunner
{
    public class ScriptRunnerTests
    {
        /// <summary>
        /// A fresh temporary folder for each test instance, so definitions from one test never
        /// appear in another.
        /// </summary>
        private readonly string scriptsDirectory = Directory.CreateTempSubdirectory().FullName;
        private readonly string preferencesFile;
        private readonly PreferencesService preferences;
        private readonly LoggerService logger = new();

        public ScriptRunnerTests()
        {
            preferencesFile = Path.Join(Directory.CreateTempSubdirectory().FullName, "preferences.json");
            preferences = new PreferencesService(preferencesFile);
            // Written before any service is built, since every service below is constructed on
            // these preferences.
            preferences.Commit(new Preferences { ScriptsDirectory = scriptsDirectory });
        }

        private void WriteDefinition(string relativePath, string json)
        {
            var path = Path.Join(scriptsDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// For the name "Hello" this writes Hello.sh and a definition running /bin/sh with the
        /// argument "Hello.sh". The $$ raw string interpolates only double-brace holes, so
        /// single-brace placeholders such as {message} in extraArguments reach the definition
        /// unchanged.
        /// </summary>
        private void WriteShellScript(string name, string shellCode, string extraArguments = "", string parameters = "")
        {
            File.WriteAllText(Path.Join(scriptsDirectory, name + ".sh"), shellCode);
            WriteDefinition(name + ".definition.json",
                $$"""{"Name":"{{name}}","Command":"/bin/sh","Arguments":["{{name}}.sh"{{extraArguments}}],"Parameters":[{{parameters}}]}""");
        }

        private ProcessRunnerService NewService() => new(logger, new LanguageService(preferences), preferences);

        private MainWindowViewModel NewMainWindow(ProcessRunnerService service, IWindowsDialogService dialogs = null) =>
            new(null, logger, new LanguageService(preferences), dialogs, service);

        [Fact]
        public void ScriptsUnderTheFolderAreListedAndFilteredByName()
        {
            WriteShellScript("Backup", "true");
            // A definition in a subfolder is still listed, with Directory set to that subfolder.
            // notes.json lacks the .definition.json ending, so it is not listed.
            WriteDefinition("deploy/all.definition.json", """{"Name":"Deploy","Command":"x"}""");
            WriteDefinition("notes.json", "not a definition");

            var window = NewMainWindow(NewService());

            Assert.Equal(["Backup", "Deploy"], window.Scripts.Select(s => s.Name).Order());
            Assert.Equal(Path.Join(scriptsDirectory, "deploy"), window.Scripts.Single(s => s.Name == "Deploy").Directory);
            // The filter ignores case and matches inside the name, so "bAC" keeps only "Backup".
            window.FilterText = "bAC";
            Assert.Equal("Backup", Assert.Single(window.Scripts).Name);
            window.FilterText = string.Empty;
            Assert.Equal(2, window.Scripts.Count);
        }

        [Fact]
        public void AMissingScriptsFolderListsNothing()
        {
            preferences.Commit(new Preferences { ScriptsDirectory = Path.Join(scriptsDirectory, "missing") });

            Assert.Empty(NewService().Scripts);
        }

        [Fact]
        public void ARunWritesTheParametersFillsThePlaceholdersStreamsOutputAndReportsTheExitCode()
        {
            // The script prints the file named by $1 (cat, with echo ending the line), then $2 to
            // $5, then the working folder and a stderr line, and exits 3. Its arguments are
            // whole-argument placeholders, apart from "x{message}", which is expected to stay as
            // written.
            WriteShellScript("Params",
                """cat "$1"; echo; printf '%s\n' "$2" "$3" "$4" "$5"; pwd; echo oops >&2; exit 3""",
                ""","{parametersJsonFileName}","{message}","x{message}","{parametersJson}","{flag}" """,
                """
                {"Name":"message","Type":"select","Value":"hello"},
                {"Name":"text","Type":"textarea","Value":"a\r\nb"},
                {"Name":"files","Type":"files","Value":"f1\nf2\n"},
                {"Name":"flag","Type":"boolean","Value":true},
                {"Name":"count","Type":"int","Value":"42"},
                {"Name":"folder","Type":"directory","Value":"C:\\\\x"}
                """);
            var service = NewService();
            var callback = new Recorder();

            service.Run(service.Scripts.Single(), callback);

            Assert.True(callback.Done.Wait(10000));
            // In the expected JSON, CRLF in the textarea becomes LF, the files value splits into
            // lines without the trailing empty one, the int string becomes a number and the
            // boolean stays true.
            var json = """{"message":"hello","text":"a\nb","files":["f1","f2"],"flag":true,"count":42,"folder":"C:\\x"}""";
            // Read from a temp folder relative to the test process's current folder.
            Assert.Equal(json, File.ReadAllText(Path.Join("temp", "parameters.json")));
            // Stderr lines arrive through the same StandardOutput property, in no fixed order
            // against stdout, so "oops" is filtered out here and checked separately. {flag}
            // renders as "True", and pwd shows the run starts in the scripts folder.
            Assert.Equal([json, "hello", "x{message}", json, "True", scriptsDirectory], callback.Lines.Where(l => l != "oops"));
            Assert.Contains("oops", callback.Lines);
            Assert.Equal(3, callback.ExitCode);
            Assert.Equal(RunnerState.Finished, service.Runner.State);
        }

        [Fact]
        public void APickedScriptRunsFromTheWindowAndItsOutputIsShown()
        {
            WriteShellScript("Hello", "echo hello; echo world");
            var service = NewService();
            var window = NewMainWindow(service);

            // The double-click puts the script into window.Script. Renaming it afterwards must
            // leave the service's listed script unchanged, as the last assert checks.
            window.TreeViewMouseDoubleClick.Execute(window.Scripts.Single());
            window.Script.Name = "changed";
            window.RunCommand.Execute();

            Assert.True(SpinWait.SpinUntil(() => service.Runner.State == RunnerState.Finished, 10000));
            // Each output line ends with the platform's newline.
            Assert.Equal($"hello{Environment.NewLine}world{Environment.NewLine}", window.StandardOutput);
            Assert.Equal("Hello", service.Scripts.Single().Name);
        }

        [Fact]
        public void AbortAndANewRunStopTheRunningScript()
        {
            WriteShellScript("Sleep", "echo started; sleep 30");
            var service = NewService();
            var first = new Recorder();
            var second = new Recorder();

            service.Run(service.Scripts.Single(), first);
            Assert.True(first.Started.Wait(10000));
            // Starting a second run while the first is sleeping is expected to abort the first.
            service.Run(service.Scripts.Single(), second);
            Assert.True(second.Started.Wait(10000));
            service.Abort();

            Assert.True(first.Done.Wait(10000) && second.Done.Wait(10000));
            Assert.True(first.WasAborted && second.WasAborted);
            // An aborted run reports only through Aborted, so Finished never sets ExitCode.
            Assert.Null(second.ExitCode);
            Assert.Equal(RunnerState.Aborted, service.Runner.State);
        }

        [Fact]
        public void ACommandThatCannotStartFinishesWithExitCode1()
        {
            WriteDefinition("broken.definition.json", """{"Name":"Broken","Command":"/no/such/command"}""");
            var service = NewService();
            var callback = new Recorder();

            service.Run(service.Scripts.Single(), callback);

            // Checked without waiting on Done, so the failed start is expected to reach Finished
            // with code 1 before Run returns.
            Assert.Equal(1, callback.ExitCode);
        }

        [Fact]
        public void PreferencesAreEditedAsACopyCommittedOnOKAndReadBack()
        {
            var dialog = new PreferencesDialogViewModel(logger, new LanguageService(preferences), preferences);
            IDialogResult closed = null;
            dialog.RequestClose += result => closed = result;

            // The dialog edits a copy, and the service's preferences stay unchanged until OK
            // commits them.
            dialog.Preferences.ScriptsDirectory = "/elsewhere";
            dialog.Preferences.Locale = "ja";
            Assert.Equal(scriptsDirectory, preferences.Preferences.ScriptsDirectory);
            dialog.OKCommand.Execute();

            Assert.Equal(ButtonResult.OK, closed.Result);
            // A new service on the same file shows that OK wrote to disk, and the "ja" locale
            // changes the "Preferences" string.
            var reread = new PreferencesService(preferencesFile);
            Assert.Equal("/elsewhere", reread.Preferences.ScriptsDirectory);
            Assert.Equal("設定", new LanguageService(reread).GetString("Preferences"));
        }

        [Fact]
        public void AboutShowsTheVersionUnderTheApplicationName()
        {
            var dialogs = new DialogRecorder();

            NewMainWindow(NewService(), dialogs).AboutCommand.Execute();

            Assert.Equal("Version 1.0.0.0 / Script Runner", dialogs.Shown);
        }

        private class Recorder : IRunnerCallback<ProcessRunnerProgress, ProcessRunnerResult>
        {
            public readonly List<string> Lines = [];
            /// <summary>
            /// Set on the first progress line, which is how the abort test knows the script has
            /// started.
            /// </summary>
            public readonly ManualResetEventSlim Started = new();
            /// <summary>
            /// Set by either Finished or Aborted, so a wait on it ends however the run stops.
            /// </summary>
            public readonly ManualResetEventSlim Done = new();
            public int? ExitCode;
            public bool WasAborted;

            public void Progress(ProcessRunnerProgress progress)
            {
                Lines.Add(progress.StandardOutput);
                Started.Set();
            }

            public void Finished(ProcessRunnerResult finished)
            {
                ExitCode = finished.ExitCode;
                Done.Set();
            }

            public void Aborted()
            {
                WasAborted = true;
                Done.Set();
            }
        }

        private class DialogRecorder : IWindowsDialogService
        {
            public string Shown;

            /// <summary>
            /// Records only the four-argument overload, which is the one About is expected to call.
            /// The other overloads throw, so any other call fails the test.
            /// </summary>
            public MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
            {
                Shown = $"{message} / {caption}";
                return MessageBoxResult.OK;
            }

            public MessageBoxResult Show(string message) => throw new NotImplementedException();
            public MessageBoxResult Show(string message, string caption) => throw new NotImplementedException();
            public MessageBoxResult Show(string message, string caption, MessageBoxButton button) => throw new NotImplementedException();
            public string OpenFolderDialog(string title, string initialDirectory) => throw new NotImplementedException();
        }
    }
}
