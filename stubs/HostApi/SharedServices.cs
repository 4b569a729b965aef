// Stand-in for the shared-services client and server (AVEVA.SharedServices.Client and
// .Data.Notifications): a small working subscription store kept in a plain text file, one line per
// subscription: team <tab> view reference <tab> topics as type=hash, separated by ';'. The file's path
// comes from the environment variable VCCONFIG_SUBSCRIPTION_STORE; one file holds one project's store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AVEVA.SharedServices.Data.Notifications;

namespace AVEVA.SharedServices.Data.Notifications
{
    /// <summary>One topic of a subscription: an element type and an attribute hash value.</summary>
    public class TopicDetails
    {
        public object Key { get; private set; }

        public object Value { get; private set; }

        public static TopicDetails CreateTopic<TKey, TValue>(TKey key, TValue value)
        {
            return new TopicDetails { Key = key, Value = value };
        }
    }

    /// <summary>One subscription of a target (a team) to a handle (a view reference) with its topics.</summary>
    public class SubscriptionTopic
    {
        public object Target { get; private set; }

        public object Handle { get; private set; }

        public List<TopicDetails> Topics { get; private set; }

        public static SubscriptionTopic CreateSubscriptions<TTopics, TTarget, THandle>(TTopics topics, TTarget target, THandle handle)
            where TTopics : IEnumerable<TopicDetails>
        {
            return new SubscriptionTopic { Topics = topics.ToList(), Target = target, Handle = handle };
        }
    }

    /// <summary>A subscription held by the store.</summary>
    public class AvailableSubscriptions
    {
        public object Target { get; internal set; }

        public object Handle { get; internal set; }
    }
}

namespace AVEVA.SharedServices.Client
{
    public class ServiceSideCommunication
    {
        public const string StoreSetting = "VCCONFIG_SUBSCRIPTION_STORE";

        private static readonly ServiceSideCommunication instance = new ServiceSideCommunication();

        public static ServiceSideCommunication GetInstance()
        {
            return instance;
        }

        private static string StorePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(StoreSetting);
                if(string.IsNullOrEmpty(path))
                    throw new InvalidOperationException("The subscription store is not set: " + StoreSetting);
                return path;
            }
        }

        /// <summary>Every stored subscription; a store that has not been written yet is empty. Throws when the store can't be read.</summary>
        public List<AvailableSubscriptions> GetSubscriptions(string projectId)
        {
            return ReadStore().Select(line => new AvailableSubscriptions { Target = line[0], Handle = line[1] }).ToList();
        }

        /// <summary>Sets each (team, view) subscription to its topics; an empty topic list removes it. False when the store can't be written.</summary>
        public bool CreateSubscriptions(List<SubscriptionTopic> subscriptions)
        {
            try
            {
                List<string[]> lines = ReadStore();
                foreach(SubscriptionTopic subscription in subscriptions)
                {
                    lines.RemoveAll(line => line[0] == (string)subscription.Target && line[1] == (string)subscription.Handle);
                    if(subscription.Topics.Count > 0)
                        lines.Add(new[] { (string)subscription.Target, (string)subscription.Handle,
                            string.Join(";", subscription.Topics.Select(topic => topic.Key + "=" + topic.Value)) });
                }
                File.WriteAllLines(StorePath, lines.Select(line => string.Join("\t", line)));
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        private static List<string[]> ReadStore()
        {
            string path = StorePath;
            if(!File.Exists(path) && !Directory.Exists(path))
                return new List<string[]>();
            return File.ReadAllLines(path).Where(line => line.Length > 0).Select(line => line.Split('\t')).ToList();
        }
    }
}
