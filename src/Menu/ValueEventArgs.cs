using System;
using DrunkLib.Core;

namespace DrunkLib.Menu
{
    /// <summary>
    /// Wrapper class for spinbox values to be spread inside an event
    /// </summary>
    public class ValueEventArgs : EventArgs
    {
        /// <summary>
        /// Create a new instance of the ValueEventArgs class
        /// </summary>
        public ValueEventArgs()
        {
            // Holds the spin value as a float; SpinBoxEntry converts its short into this.
            Value = 0;
        }

        /// <summary>
        /// Gets or sets the value inside the wrapper class
        /// </summary>
        public float Value { get; set; }
    }
}
