namespace Runner.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DalrotroCore;
    using Runner.GUI.ViewModels;
    internal class BootServices : IBootServices
    {

        public event EventHandler<BootServiceEventArgs> RunBootServiceEvent;

        public ViewModels.ICLSwitchesViewModel SwitchesVMDep { get; set; }

        public void RunBootServices()
        {
            try
            {
                KeyValidator.Validate();

                List<String> cmdLineArgs = new List<string>();
                cmdLineArgs.AddRange(Environment.GetCommandLineArgs());

                //discard first arg
                cmdLineArgs.RemoveAt(0);

                Switches switches = new Switches();
                Dictionary<string, string[]> args = switches.DiscoverSwitches(cmdLineArgs.ToArray());

                SwitchesVMDep.CheckDiscoveredSwitches(args);

                if (!SwitchesVMDep.ErrorInSwitches)
                {
                    foreach (KeyValuePair<string, string[]> kp in args)
                        OnRunBootServiceEvent(new BootServiceEventArgs(kp.Key, kp.Value[0]));
                }
            }
            catch( InvalidDalrotroException e )
            {
                SwitchesVMDep.ShowExceptionMessage(e);
                Environment.Exit(-1);
            }
            catch (Exception e)
            {
                SwitchesVMDep.ShowExceptionMessage(e);
            }

        }

        private void OnRunBootServiceEvent(BootServiceEventArgs args)
        {
            if (RunBootServiceEvent != null)
                RunBootServiceEvent(null, args);
        }
    }
}
