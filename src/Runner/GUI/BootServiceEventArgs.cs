using System;
namespace Runner.GUI
{
    public class BootServiceEventArgs : EventArgs
    {
        public string Key { get; private set; }
        public string Value { get; private set; }

        public BootServiceEventArgs(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
