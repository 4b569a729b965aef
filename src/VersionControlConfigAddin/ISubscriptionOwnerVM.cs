using System;

namespace VersionControlConfigAddin
{
    /// <summary>
    /// Parent Gui Object (OwnerVM)
    /// DataModel: ISubscriberM - DataModel Whats With in a Model
    /// ViewModel: ISubscriberVM which Has a CompareTo that should Sort Even at ModelLevel
    /// </summary>
    public interface ISubscriptionOwnerVM
    {
        SubBindingList<ISubscriberVM> Subscribed
        {
            get;
        }

        bool UncommittedChanges
        {
            get;
            set;
        }
    }
}
