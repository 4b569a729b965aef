// Stand-in for the CAD host's view definitions (Aveva.Core.Database.View and .View.UI): the project's
// database views as ProjectFile reads them from the project file. Only the members that the add-in calls.
using System.Collections.Generic;
using System.ComponentModel;

namespace Aveva.Core.Database.View
{
    public interface IDefinitionItem
    {
    }

    public class ExtBindingList<T> : BindingList<T>
    {
    }

    /// <summary>The project's set of view definitions.</summary>
    public class DefinitionSet
    {
        private static DefinitionSet projectSet;

        internal DefinitionSet()
        {
            DbViews = new ExtBindingList<DbView>();
        }

        public ExtBindingList<DbView> DbViews { get; private set; }

        public static DefinitionSet GetProjectSet()
        {
            return projectSet;
        }

        internal static void SetProjectSet(DefinitionSet set)
        {
            projectSet = set;
        }
    }

    public class DbViewSet : IDefinitionItem
    {
        public List<DbType> RelevantDbTypes { get; } = new List<DbType>();
    }

    public class DbView : IDefinitionItem
    {
        internal DbView(string reference, string name, List<DbType> relevantDbTypes, DbElementType[] elementList)
        {
            REF = reference;
            UDNAME = name;
            RelevantDbTypes = relevantDbTypes;
            ELEL = elementList;
            Columns = new List<IColumn>();
        }

        public string REF { get; private set; }

        public string UDNAME { get; set; }

        public List<DbType> RelevantDbTypes { get; private set; }

        /// <summary>The element types that the view lists.</summary>
        public DbElementType[] ELEL { get; private set; }

        public List<IColumn> Columns { get; private set; }
    }

    /// <summary>Where a column takes its value from: the view itself (DBVW) or an expression (SRCELEMENT).</summary>
    public class ColumnSource
    {
        internal ColumnSource(DbElementType type, string expression)
        {
            TYPE = type;
            EXPRESSION = expression;
        }

        public DbElementType TYPE { get; private set; }

        public string EXPRESSION { get; private set; }
    }

    public interface IColumn
    {
        ColumnSource SourceElement();
    }

    public class AttributeColumn : IColumn
    {
        private readonly ColumnSource source;

        internal AttributeColumn(DbAttribute attribute, ColumnSource source)
        {
            ATTRIBUTE = attribute;
            this.source = source;
        }

        public DbAttribute ATTRIBUTE { get; private set; }

        public ColumnSource SourceElement()
        {
            return source;
        }
    }
}

namespace Aveva.Core.Database.View.UI
{
    /// <summary>The host's view-set tab control; only the selected object is kept here.</summary>
    public class ViewSet_View_TabCntrl
    {
        public object SelectedObject { get; set; }
    }
}
