using System;

namespace Runner.GUI
{
    ///<summary>
    /// Boot Service interface that runs the GUI in automation mode.
    ///</summary>
    public interface IBootServices
    {
        ///<summary>
        ///Run the GUI in automation mode.
        /// The service retrieves the command line parameters and sets the
        /// required state.
        ///</summary>
        event EventHandler<BootServiceEventArgs> RunBootServiceEvent;
    }
}
