using System;

namespace AncientCaveDerandomizer
{
    /// <summary>
    /// A settings code that could not be read. versionDetected is null when the code had no
    /// version entry, and false when it was made by another version.
    /// </summary>
    public class OptionsException : Exception
    {
        public bool? versionDetected;

        public OptionsException(bool? versionDetected, string message) : base(message)
        {
            this.versionDetected = versionDetected;
        }
    }
}
