using System;

namespace VersionControlConfigAddin
{
    /// <summary>
    /// ViewModels that implement this interface
    /// After Triggering/Notification receives a CompareTo to Sort By SubscriberName
    /// </summary>
    public interface ISubscriberVM : IComparable<ISubscriberVM>
    {

        ISubscriberM GetSubscriberModelObj
        {
            get;
        }

        string SubsciberName
        {
            get;
        }
    }
}
