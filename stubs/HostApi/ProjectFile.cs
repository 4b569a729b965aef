// Part of the stand-in host: opens a project file into the stand-in database and view definitions.
// The file is plain text, one entry a line ('#' starts a comment, words are split by spaces):
//   PROJECT <project id>
//   WORLD <database type> <name>                     a database world; ELEMENT lines below belong to it
//   ELEMENT <type> <name> [<ATTRIBUTE>=<value> ...]   reference attributes name elements, split by ','
//   VIEW <reference> <name> <database types> [<element types>]   lists split by ','
//   COLUMN VIEW <attribute>[=<hash>]                 an attribute column of the view above, sourced from the view
//   COLUMN EXPR <attribute>[=<hash>] <expression>    an attribute column sourced from an expression
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aveva.Core.Database;
using Aveva.Core.Database.View;

namespace StandInHost
{
    public static class ProjectFile
    {
        public static void Open(string path)
        {
            MDB mdb = new MDB();
            DefinitionSet definitions = new DefinitionSet();
            Project project = null;
            DbElement world = null;
            DbView view = null;
            List<DbElement> worlds = new List<DbElement>();
            foreach(string text in File.ReadAllLines(path))
            {
                string[] words = text.Split(new[] { '#' }, 2)[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if(words.Length == 0)
                    continue;
                switch(words[0])
                {
                    case "PROJECT":
                        project = new Project(words[1]);
                        break;
                    case "WORLD":
                        DbType dbType = Parse(words[1]);
                        if(!mdb.Worlds.ContainsKey(dbType))
                            mdb.Worlds.Add(dbType, new List<DbElement>());
                        world = new DbElement(DbElementType.GetElementType("WORL"), words[2], new[] { worlds.Count + 1, 0 }, new Dictionary<string, string>(), mdb.Worlds[dbType]);
                        worlds.Add(world);
                        mdb.Worlds[dbType].Add(world);
                        mdb.Elements.Add(world);
                        break;
                    case "ELEMENT":
                        Dictionary<string, string> attributes = words.Skip(3).Select(word => word.Split(new[] { '=' }, 2))
                            .ToDictionary(pair => pair[0].ToUpperInvariant(), pair => pair[1]);
                        DbElement element = new DbElement(DbElementType.GetElementType(words[1]), words[2], new[] { worlds.Count, world.Members.Count + 1 }, attributes, world.Members);
                        world.Members.Add(element);
                        mdb.Elements.Add(element);
                        break;
                    case "VIEW":
                        DbElementType[] elementList = words.Length > 4 ? words[4].Split(',').Select(DbElementType.GetElementType).ToArray() : new DbElementType[0];
                        view = new DbView(words[1], words[2], words[3].Split(',').Select(Parse).ToList(), elementList);
                        definitions.DbViews.Add(view);
                        break;
                    case "COLUMN":
                        string[] attribute = words[2].Split('=');
                        ColumnSource source = words[1] == "VIEW" ? new ColumnSource(DbElementTypeInstance.DBVW, null)
                            : new ColumnSource(DbElementTypeInstance.SRCELEMENT, string.Join(" ", words.Skip(3)));
                        view.Columns.Add(new AttributeColumn(new DbAttribute(attribute[0], attribute.Length > 1 ? int.Parse(attribute[1]) : (int?)null), source));
                        break;
                    default:
                        throw new InvalidDataException("Unknown entry in " + path + ": " + text);
                }
            }
            MDB.CurrentMDB = mdb;
            DefinitionSet.SetProjectSet(definitions);
            Project.CurrentProject = project;
        }

        private static DbType Parse(string dbType)
        {
            return (DbType)Enum.Parse(typeof(DbType), dbType, true);
        }
    }
}
