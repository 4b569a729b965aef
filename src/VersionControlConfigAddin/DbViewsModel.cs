/*
 * Wraps the project's view definition set to filter DbViews by database type. It offers the DbType
 * names as filter choices, with "all" first, and for a chosen name returns the REF strings of the
 * DbViews whose relevant types include that type or the default type. The last applied DbType is
 * kept between calls, so GetFilteredDbViewsListForType rebuilds only when the type changes or a
 * reset is forced. DbViewModel wraps one DbView, and DbViewViewModel wraps a DbViewModel for
 * display. Both compare by REF, which lets separately created wrappers and plain REF strings match
 * the same view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aveva.Core.Database.View;

namespace VersionControlConfigAddin
{  // Handles all retrieval of views from PDMS
       public class DbViewsModel : Object
       {      
           /// <summary>
           /// Starts at the default DbType, which DefinitionItemMatchesFilter treats as "no
           /// filter". The "all" choice maps to the same value.
           /// </summary>
           private Aveva.Core.Database.DbType m_selectedDbTypeFilter;
           private Aveva.Core.Database.View.DefinitionSet m_prjDefinitionSet;          

           public DbViewsModel()
           {
               m_prjDefinitionSet = Aveva.Core.Database.View.DefinitionSet.GetProjectSet();
           }
           private bool DefinitionItemMatchesFilter(Aveva.Core.Database.View.IDefinitionItem defItem)
           {
                bool retval = true;
               // With no filter set, every item matches without its relevant types being read.
               if(m_selectedDbTypeFilter == default(Aveva.Core.Database.DbType))
                   return retval;
               // Items that are neither a DbViewSet nor a DbView keep this empty list, so they
               // never match once a filter is set.
               IEnumerable<Aveva.Core.Database.DbType> relevantDbTypes = new List<Aveva.Core.Database.DbType>();
               if(defItem is DbViewSet )
                   relevantDbTypes = ((DbViewSet)defItem).RelevantDbTypes;
               if(defItem is DbView )
                   relevantDbTypes = ((DbView)defItem).RelevantDbTypes;
               retval = false;
               foreach(Aveva.Core.Database.DbType type in relevantDbTypes)
               {
                   // A view listing the default type among its relevant types matches any filter.
                   // Example: with filter X, relevant types [Y, default] match and [Y] alone does
                   // not.
                   if(type == m_selectedDbTypeFilter ||
                      type == default(Aveva.Core.Database.DbType) )
                   { retval = true; break; }
               }
               return retval;
           }

           /// <summary>
           /// A null or empty name returns false with null REFs. Otherwise it returns true, but it
           /// fills the REF list and sets resetFilterList only when the type differs from the last
           /// one or forceReset is set. Example: with X already applied, a call with "X" and no
           /// force returns true, with resetFilterList false and the REF list null.
           /// </summary>
           public bool GetFilteredDbViewsListForType(string dbTypeFilterName, bool forceReset,out List<string> filterMatchDBViewsRefs, out bool resetFilterList)
           {
               filterMatchDBViewsRefs = null;
               resetFilterList = false;
               if (!string.IsNullOrEmpty(dbTypeFilterName))
               {
                   // The comparison is case-insensitive, so the lowercase "all" from
                   // GetDbTypeFilterList matches.
                   if (dbTypeFilterName.ToUpper() == "ALL")
                   {
                       dbTypeFilterName = default(Aveva.Core.Database.DbType).ToString();
                   }
                   // Enum.Parse throws on a name that is not a DbType member, and the exception
                   // reaches the caller. The default value's ToString parses back whether or not
                   // zero has a member name.
                   Aveva.Core.Database.DbType newDbTypeFilter = (Aveva.Core.Database.DbType)Enum.Parse(typeof(Aveva.Core.Database.DbType), dbTypeFilterName);
                   if (newDbTypeFilter != this.SelectedDbTypeFilter || forceReset)
                   {
                       resetFilterList = true;
                       // Stored before GetFilteredDbViewsList runs, because the matching test
                       // reads this field.
                       SelectedDbTypeFilter = newDbTypeFilter;
                       filterMatchDBViewsRefs = new List<string>();
                       foreach (var dbview in GetFilteredDbViewsList())
                       {
                           filterMatchDBViewsRefs.Add(dbview.REF);
                       }
                   }
                   return true;
               }
               else
               {
                   return false;
               }
           }

           private List<DbView> GetFilteredDbViewsList()
           {
               List<DbView> retlist = new List<DbView>();
               // Only DbViews are collected here; view sets in the definition set are not listed.
               foreach(DbView dbView in m_prjDefinitionSet.DbViews)
               {
                   if(DefinitionItemMatchesFilter(dbView))
                       retlist.Add(dbView);
               }
               return retlist;
           }

           public List<string> GetDbTypeFilterList()
           {
               List<string> allDbTypeSubsetNames = new List<string>();
               string allString = "all";
               Array allDbTypes = Enum.GetValues(typeof(Aveva.Core.Database.DbType));
               // "all" goes first, and the panel selects index 0 as its initial filter.
               allDbTypeSubsetNames.Add(allString);
               foreach (Aveva.Core.Database.DbType dbType in allDbTypes)
               {
                   // The default value and -1 are not offered as separate choices; the default is
                   // reached through "all".
                   if (dbType != default(Aveva.Core.Database.DbType) &&
                       (int)dbType != -1)
                   {
                       // Enum.GetValues returns one entry per member, so aliased members sharing a
                       // value would yield the same name twice. This check keeps each name once.
                       if (!allDbTypeSubsetNames.Contains(dbType.ToString()))
                       {
                           allDbTypeSubsetNames.Add(dbType.ToString());
                       }
                   }
               }
               return allDbTypeSubsetNames;
           }
           public Aveva.Core.Database.DbType SelectedDbTypeFilter
           {
               get { return m_selectedDbTypeFilter; }
               set { m_selectedDbTypeFilter = value; }
           }
           public Aveva.Core.Database.View.DefinitionSet PrjDefinitionSet
           {
               get { return m_prjDefinitionSet; }
               set { m_prjDefinitionSet = value; }
           }
            /// <summary>
            /// An iterator: each enumeration creates fresh DbViewModel objects, which still compare
            /// equal to earlier ones through REF-based Equals.
            /// </summary>
            public IEnumerable<DbViewModel> ResolveDbModelArray(IEnumerable<DbView> projectDbViews)
            {
                foreach (DbView dbview in projectDbViews)
                {
                    yield return new DbViewModel(dbview);
                }
            }

           public void Dispose()
           {
               // A plain method, because the class does not implement IDisposable; callers must
               // invoke it explicitly.
               m_prjDefinitionSet = null;
           }
        }

        // Subscriber for the view subscription - Holds the actual model object - 
        // NOTE: If the View Definition gets changed this object
        // will need to be updated to reflect the new view definition objects REF.
       public class DbViewModel : ISubscriberM
       {
           public DbViewModel(DbView dbView)
           {
               m_DbViewRepresented = dbView;
           }
           #region ISubscriberM Members

           private DbView m_DbViewRepresented;
           public DbView DbViewRepresented
           {
               get { return m_DbViewRepresented; }
               set { m_DbViewRepresented = value; }
           }
           public string DbViewName
           {
               get { return m_DbViewRepresented.UDNAME; }
               private set { m_DbViewRepresented.UDNAME = value; }
           }
           public string DbViewREF
           {
               get
               { return m_DbViewRepresented.REF; }

           }
           /// <summary>
           /// Two models are equal when their views have the same REF, compared ordinally,
           /// regardless of object identity.
           /// </summary>
           public override bool Equals(object obj)
           {
               if (obj == null)
               {
                   return false;
               }
               
               DbViewModel dbView = obj as DbViewModel;
               if (dbView == null)
               {
                   return false;
               }
               else
                   return string.Equals(DbViewREF, dbView.DbViewREF);
           }
           public override int GetHashCode()
           {
               // Hashes the same REF that Equals compares, so equal models hash alike. A null REF
               // hashes to 0.
               return DbViewREF == null ? 0 : DbViewREF.GetHashCode();
           }
      

           #endregion
       }// end of Subscriber class

       public class DbViewViewModel : ISubscriberVM, IComparable<ISubscriberVM>
       {
           private DbViewModel m_DbViewModel;
           private bool m_Subscribed;
           private List<ProjectTeamViewModel> m_TeamsSubscribedToView;

           public DbViewViewModel(ISubscriberM dbViewModel)
           {
               // The cast throws InvalidCastException if given any other ISubscriberM
               // implementation.
               m_DbViewModel = (DbViewModel)dbViewModel;
           }
           public string SubsciberName { get { return m_DbViewModel.DbViewName; } }
           public string DbViewREF { get { return m_DbViewModel.DbViewREF; } }
           public ISubscriberM GetSubscriberModelObj { get { return m_DbViewModel; } }
           public bool Subscribed
           {
               get { return m_Subscribed; }
               set
               {
                   m_Subscribed = value;
               }
           }
           public List<ProjectTeamViewModel> TeamsSubscribedToView
           {
               get { return m_TeamsSubscribedToView; }
               set { m_TeamsSubscribedToView = value; }
           }

           /// <summary>
           /// An overload rather than an override. It is chosen only when the argument is
           /// statically a string, as in the panel's REF lookup.
           /// </summary>
           public bool Equals(string refNo)
           {
               if (refNo == null)
               {
                   return false;
               }
               else
                   return string.Equals(DbViewREF, refNo);
           }
           /// <summary>
           /// REF equality lets BindingList Contains and Remove find a view through any wrapper
           /// built for the same definition.
           /// </summary>
           public override bool Equals(object obj)
           {
               if (obj == null)
               {
                   return false;
               }
               
               DbViewViewModel dbView = obj as DbViewViewModel;

               if (dbView == null)
               {
                   return false;
               }
               else
                    return string.Equals(DbViewREF, dbView.DbViewREF);
           }
           public override int GetHashCode()
           {
               return DbViewREF == null ? 0 : DbViewREF.GetHashCode();
           }
           public override string ToString()
           {
               // A ListBox with no DisplayMember shows this, so both panel lists display the
               // view's UDNAME.
               return m_DbViewModel.DbViewName;
           }
           public int CompareTo(ISubscriberVM other)
           {
               // A culture-sensitive name comparison; other must not be null.
               return string.Compare(this.SubsciberName, other.SubsciberName);
           }
       }// end of DbViewViewModel class
}
