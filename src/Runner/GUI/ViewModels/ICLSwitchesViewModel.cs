/*
 * Declares a view model that checks discovered switches, each key mapped to a string array, and
 * exposes whether any held an error.
 */
using System;
using System.Collections.Generic;

namespace Runner.GUI.ViewModels
{
    public interface ICLSwitchesViewModel
    {
        bool ErrorInSwitches { get; }
        void CheckDiscoveredSwitches(Dictionary<string, string[]> switches);
        void ShowExceptionMessage(Exception ex);
    }
}
