using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace VersionControlConfigAddin
{
    /// <summary>
    /// Keeps a view-model list and its model list in step: each item's own model is added and removed
    /// with it, so sorting, which reorders only the view-model side, does not break removal.
    /// </summary>
    public class SubBindingList<T> : BindingList<ISubscriberVM>
    {
        /// <summary>
        /// The base wraps the passed list directly, so edits made through this binding list land in
        /// that SubList as well.
        /// </summary>
        public SubBindingList(SubList<ISubscriberVM> list)
            : base(list)
        {
            m_ViewModelItems = list;
            m_ModelItems = list.ModelList;
            m_IsSorting = false;
        }

        private System.Collections.Generic.IList<ISubscriberM> m_ModelItems;
        public System.Collections.Generic.IList<ISubscriberM> ModelItems
        {
            get { return m_ModelItems; }
            set {m_ModelItems = value;}
        }

        private SubList<ISubscriberVM> m_ViewModelItems;
        public SubList<ISubscriberVM> ViewModelItems
        {
            get { return m_ViewModelItems; }
            set { m_ViewModelItems = value; }
        }

        #region - Overriden events -
        /// <summary>
        /// The model is inserted at the same index as the item.
        /// </summary>
        protected override void InsertItem(int index, ISubscriberVM item)
        {
            base.InsertItem(index, item);
            m_ViewModelItems.ModelList.Insert(index, item.GetSubscriberModelObj);
        }

        /// <summary>
        /// The removed item's own model is removed, wherever it stands in the model list.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            ISubscriberM removedModel = this[index].GetSubscriberModelObj;
            base.RemoveItem(index);
            m_ViewModelItems.ModelList.Remove(removedModel);
        }

        private bool m_IsClearing = false;

        /// <summary>
        /// IsClearing stays true while ListChanged handlers run during the base clear, so listeners
        /// can tell a bulk clear from single removals.
        /// </summary>
        protected override void ClearItems()
        {
            m_IsClearing = true;
            base.ClearItems();
            m_ViewModelItems.ModelList.Clear();
            m_IsClearing = false;
        }

        public bool IsClearing
        {
            get {return m_IsClearing;}
        }
        #endregion

        #region - Sorting Members -

        #region - Expression Apply Sort -
        private bool m_IsSorting;

        public bool IsSorting
        {
            get { return m_IsSorting; } 
        }


        /// <summary>
        /// Only a plain property access such as x =&gt; x.Name is accepted; any failure, including
        /// a missing property, is swallowed and leaves the list unsorted.
        /// </summary>
        public void Sort(Expression<Func<T, string>> expr, ListSortDirection direction)
        {
            m_IsSorting = true;
            try
            {
                if (expr == null) throw new Exception("Sorting Expression in-valid - list not sorted.");
                System.Linq.Expressions.MemberExpression propExpr;
                propExpr = expr.Body as MemberExpression;
               
                if (null == propExpr) throw new ArgumentException("You must provide a property", "expr");
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));
                IEnumerable<PropertyDescriptor> propertiesList = properties.Cast<PropertyDescriptor>();
                // Matched by name against T's descriptors, so the property must exist on T as well
                // as on the items.
                var prop = propertiesList.First(pd => pd.Name == propExpr.Member.Name);
                ApplySortCore(prop, direction);
            }
            catch { }
            // Reset after the catch, so IsSorting is false again even when sorting failed.
            m_IsSorting = false;
        }
        #endregion

        #region - Apply / Clear  Sorting Core Implementation-

        private bool isSortedValue = false;
        private ListSortDirection sortDirectionValue;
        private PropertyDescriptor sortPropertyDesc;
        private ArrayList m_UnsortedItems;
        private ArrayList m_SortedList;
        
        /// <summary>
        /// Sorts in place by swapping items; the pre-sort order is captured first so RemoveSortCore
        /// can restore it.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            m_SortedList = new ArrayList();
            // Check to see if the property type we are sorting by implements
            // the IComparable interface.
            Type interfaceType = prop.PropertyType.GetInterface("IComparable");

            if (interfaceType != null)
            {
                // If so, set the SortPropertyValue and SortDirectionValue.
                sortPropertyDesc = prop;
                sortDirectionValue = direction;

                m_UnsortedItems = new ArrayList(Count);
                foreach (Object item in Items)
                {
                    m_SortedList.Add(prop.GetValue(item));
                    m_UnsortedItems.Add(item);
                }

                // Only the property values are sorted; items are then moved to match them, so
                // equal values always resolve to the first matching item found.
                m_SortedList.Sort();

                // Check to see if the sort direction is Descending,
                // if so then reverse the arraylist.
                if (direction == ListSortDirection.Descending)
                    m_SortedList.Reverse();

                for (int ctr = 0; ctr < Count; ++ctr)
                {
                    // Find returns the first item holding this value, so with duplicate values
                    // later copies may not end up in sorted order. A null value is not found; its
                    // item is left for the swaps of the other values to move into place.
                    int iPosn = Find(prop.Name, m_SortedList[ctr]);
                    // if the order is different, retrieve the current item's position
                    if ((iPosn >= 0) && (iPosn != ctr))
                    {
                        // Swaps go through the indexer, which raises ItemChanged events; the model
                        // list is not reordered.
                        ISubscriberVM swap  = this[ctr];

                        this[ctr] = this[iPosn];
                        this[iPosn] = swap;
                    }

                }

                // Set the IsSortedCore property to true.
                isSortedValue = true;

                // Raise a ListChanged event so bound clients know the 
                // view has been sorted.
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
            else
                // If the property type does not implement IComparable, let the user know.
                throw new NotSupportedException("Cannot sort by " + prop.Name +
                    ". As this" + prop.PropertyType.ToString() + " does not implement IComparable");
        }

         

        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }

        protected override bool IsSortedCore
        {
            get
            {
                return isSortedValue;
            }
        }

        public void RemoveSort()
        {
            if (isSortedValue)
            {

                RemoveSortCore();
            }
        }

        /// <summary>
        /// //Reset the items to be the way they were before we attempted sorting.
        /// </summary>

        protected override void RemoveSortCore()
        {
            if (m_UnsortedItems != null)
            {
                for (int ctr = 0; ctr < m_UnsortedItems.Count; ++ctr)
                {

                    // Looks up each item's original position by its sort-property value, so items
                    // sharing a value can be restored in a different order.
                    int iPosn = Find(sortPropertyDesc.Name, m_UnsortedItems[ctr].GetType().GetProperty(sortPropertyDesc.Name).GetValue(m_UnsortedItems[ctr], null));

                    // if the item was found and its not the current position
                    if ((iPosn >= 0) && (iPosn != ctr))
                    {
                        var swap = this[ctr];

                        this[ctr] = this[iPosn];
                        this[iPosn] = swap;
                    }
                    else if (iPosn == ctr)
                    {
                        continue;
                    }
                    else
                    {
                        // could not find the current item so remove it from unsorted list and don't increment counter
                        m_UnsortedItems.RemoveAt(ctr);
                        // Stepping back keeps ctr on the same slot after the removal shifts the
                        // remaining entries down.
                        --ctr;
                    }

                }
                //reset the state
                isSortedValue = false;
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        #endregion

        #region - Find Implementation -
        public int Find(string property, object key) 
        { 
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T)); 
            PropertyDescriptor prop = properties.Find(property, true); 
            if (prop == null) 
                return -1; 
            return FindCore(prop, key); 
        } 

        /// <summary>
        /// Compares each item's value with the key, so a null key never matches.
        /// </summary>
        protected override int FindCore(PropertyDescriptor prop, object key)
        {
            System.Reflection.PropertyInfo propertyInfo = typeof(T).GetProperty(prop.Name);
            if (null != key)
            {
                for (int i = 0; i < Count; ++i)
                {
                    if (object.Equals(propertyInfo.GetValue(Items[i], null), key))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        #endregion

        #endregion

    }
}
