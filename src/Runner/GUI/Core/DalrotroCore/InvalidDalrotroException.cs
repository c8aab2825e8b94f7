using System;

namespace DalrotroCore
{
    public class InvalidDalrotroException : Exception
    {
        public InvalidDalrotroException(string message) : base(message)
        {
        }
    }
}
