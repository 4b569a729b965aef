// Stand-in for the CAD host's database API (Aveva.Core.Database and .Filters): an in-memory project
// database that ProjectFile fills from a project file. Only the members that the add-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aveva.Core.Database.Filters;

namespace Aveva.Core.Database
{
    /// <summary>Database types. The default value, ANY, stands for every type.</summary>
    public enum DbType
    {
        ANY,
        DESIGN,
        CATALOGUE,
        DRAFT,
        SYSTEM
    }

    /// <summary>An element type; there is one instance per name, so == compares types.</summary>
    public sealed class DbElementType
    {
        private static readonly Dictionary<string, DbElementType> types = new Dictionary<string, DbElementType>();

        private DbElementType(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static DbElementType GetElementType(string name)
        {
            lock(types)
            {
                DbElementType type;
                if(!types.TryGetValue(name.ToUpperInvariant(), out type))
                {
                    type = new DbElementType(name.ToUpperInvariant());
                    types.Add(type.Name, type);
                }
                return type;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class DbElementTypeInstance
    {
        public static readonly DbElementType VERCON = DbElementType.GetElementType("VERCON");
        public static readonly DbElementType ENGCWL = DbElementType.GetElementType("ENGCWL");
        public static readonly DbElementType DBVW = DbElementType.GetElementType("DBVW");
        public static readonly DbElementType SRCELEMENT = DbElementType.GetElementType("SRCELEMENT");
    }

    /// <summary>An attribute. Its hash value is given, or else worked out from the name (hash * 31 + character).</summary>
    public sealed class DbAttribute
    {
        public DbAttribute(string name, int? hashValue = null)
        {
            Name = name.ToUpperInvariant();
            HashValue = hashValue ?? Name.Aggregate(0, (hash, c) => unchecked(hash * 31 + c));
        }

        public string Name { get; private set; }

        public int HashValue { get; private set; }
    }

    public static class DbAttributeInstance
    {
        public static readonly DbAttribute CORCON = new DbAttribute("CORCON");
        public static readonly DbAttribute NAMN = new DbAttribute("NAMN");
    }

    public class DbElement
    {
        private readonly DbElementType type;
        private readonly string name;
        private readonly Dictionary<string, string> attributes;
        private readonly List<DbElement> siblings;

        internal DbElement(DbElementType type, string name, int[] reference, Dictionary<string, string> attributes, List<DbElement> siblings)
        {
            this.type = type;
            this.name = name;
            Ref = reference;
            this.attributes = attributes;
            this.siblings = siblings;
            Members = new List<DbElement>();
        }

        internal string Name
        {
            get { return name; }
        }

        internal List<DbElement> Members { get; private set; }

        /// <summary>An invalid element.</summary>
        public static DbElement GetElement()
        {
            return new DbElement(null, null, new int[] { 0, 0 }, new Dictionary<string, string>(), new List<DbElement>());
        }

        public bool IsValid
        {
            get { return type != null; }
        }

        public int[] Ref { get; private set; }

        public DbElementType GetElementType()
        {
            return type;
        }

        /// <summary>The next element beside this one, or an invalid element after the last.</summary>
        public DbElement Next()
        {
            int index = siblings.IndexOf(this);
            return index >= 0 && index + 1 < siblings.Count ? siblings[index + 1] : GetElement();
        }

        /// <summary>NAMN is the name without its leading slash; other attributes give their text.</summary>
        public string GetString(DbAttribute attribute)
        {
            if(attribute == DbAttributeInstance.NAMN)
                return name == null ? string.Empty : name.TrimStart('/');
            string value;
            return attributes.TryGetValue(attribute.Name, out value) ? value : string.Empty;
        }

        /// <summary>The valid elements that a reference attribute (names split by commas) points at.</summary>
        public void GetValidRefArray(DbAttribute attribute, ref DbElement[] elements)
        {
            elements = GetString(attribute).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(reference => MDB.CurrentMDB.FindElement(reference.Trim()))
                .Where(element => element.IsValid)
                .ToArray();
        }
    }

    /// <summary>The open project's databases: worlds by database type and every element by name.</summary>
    public class MDB
    {
        internal MDB()
        {
            Worlds = new Dictionary<DbType, List<DbElement>>();
            Elements = new List<DbElement>();
        }

        public static MDB CurrentMDB { get; internal set; }

        internal Dictionary<DbType, List<DbElement>> Worlds { get; private set; }

        internal List<DbElement> Elements { get; private set; }

        public DbElement FindElement(string name)
        {
            return Elements.FirstOrDefault(element => element.Name == name) ?? DbElement.GetElement();
        }

        public DbElement GetFirstWorld(DbType type)
        {
            List<DbElement> worlds;
            return Worlds.TryGetValue(type, out worlds) && worlds.Count > 0 ? worlds[0] : DbElement.GetElement();
        }
    }

    public class DbSystem
    {
        private static readonly DbSystem instance = new DbSystem();

        public static DbSystem Instance
        {
            get { return instance; }
        }

        public DbElement[] GetAll(DbElementType type)
        {
            return MDB.CurrentMDB.Elements.Where(element => element.GetElementType() == type).ToArray();
        }
    }

    /// <summary>The elements below a world that pass a filter.</summary>
    public class DBElementCollection : IEnumerable<DbElement>
    {
        private readonly DbElement root;
        private readonly TypeFilter filter;

        public DBElementCollection(DbElement root, TypeFilter filter)
        {
            this.root = root;
            this.filter = filter;
        }

        public IEnumerator<DbElement> GetEnumerator()
        {
            return root.Members.Where(filter.Valid).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Project
    {
        internal Project(string aduuid)
        {
            Aduuid = aduuid;
        }

        public static Project CurrentProject { get; internal set; }

        public string Aduuid { get; private set; }
    }
}

namespace Aveva.Core.Database.Filters
{
    public class TypeFilter
    {
        private readonly DbElementType type;

        public TypeFilter(DbElementType type)
        {
            this.type = type;
        }

        internal bool Valid(DbElement element)
        {
            return element.GetElementType() == type;
        }
    }
}
