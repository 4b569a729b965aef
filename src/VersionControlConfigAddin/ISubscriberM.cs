using System.Collections.Generic;

namespace VersionControlConfigAddin
{
    /// <summary>
    /// Any Model that uses the List VC Config class needs to inhert from the ISubscriberM
    /// </summary>
    public interface ISubscriberM
    {
        string DbViewREF
        {
            get;

        }
    }
}
