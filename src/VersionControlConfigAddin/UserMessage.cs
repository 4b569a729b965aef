/*
 * Holds one message text and sends it through PdmsOutput, with the output type chosen by the
 * method called: info, error, warning and system map to MESSAGE, ERROR, WARNING and SYSTEM.
 */
namespace VersionControlConfigAddin 
{
    using Aveva.Core.Utilities.Messaging;

	/// <summary>
	/// Sending User Feedback
	/// </summary>
	class UserMessage 
    {
	    /// <summary>
	    /// Fixed at construction, so one instance can be sent several times under different types.
	    /// </summary>
	    private readonly string message;

	    internal UserMessage(string theMessage) 
        {
		    message = theMessage;
	    }

	    internal void SendAsInfo( ) 
        {
		    SendTheMessage("MESSAGE");
	    }

	    internal void SendAsError( ) 
        {
		    SendTheMessage("ERROR");
	    }

	    internal void SendAsWarning( ) 
        {
		    SendTheMessage("WARNING");
	    }

	    internal void SendAsSystem( ) 
        {
		    SendTheMessage("SYSTEM");
	    }

        private void SendTheMessage(string messageType) 
        {
            PdmsOutput aMsg = PdmsOutput.CreateOutput(messageType, message, null);
            aMsg.Send();
        }
    }
}
