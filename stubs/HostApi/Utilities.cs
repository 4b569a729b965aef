// Stand-in for the CAD host's utilities (Aveva.Core.Utilities, .Messaging and .Diagnostics): messages
// go to the host's output, which is the console here.
using System;

namespace Aveva.Core.Utilities.Messaging
{
    public class PdmsOutput
    {
        private readonly string category;
        private readonly string text;

        private PdmsOutput(string category, string text)
        {
            this.category = category;
            this.text = text;
        }

        public static PdmsOutput CreateOutput(string category, string text, object[] arguments)
        {
            return new PdmsOutput(category, text);
        }

        /// <summary>Writes the message to the host's output, tagged by its category.</summary>
        public void Send()
        {
            Console.WriteLine("(" + category + ") " + text);
        }
    }
}

namespace Aveva.Core.Utilities.Diagnostics
{
    /// <summary>Nothing of the host's diagnostics is used; this keeps the namespace that the add-in imports.</summary>
    internal static class NamespaceMarker
    {
    }
}
