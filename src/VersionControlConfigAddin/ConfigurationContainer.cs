/*
 * Finds the element that holds the version control configuration data. ContainerElement first asks
 * FindConfigurationWorld for the first ENGCWL element in the design worlds and takes that world's
 * first valid CORCON reference. If that fails, it falls back to the /Tags element when that
 * element's type is VERCON. Exists reports whether this lookup ended on a valid element. Nothing
 * is cached, so each access runs the whole search again.
 */
using Aveva.Core.Database;
using Aveva.Core.Database.Filters;

namespace VersionControlConfigAddin
{
    internal static class ConfigurationContainer
    {
        #region Internal Properties

        internal static bool Exists
        {
            get
            {
                return ContainerElement.IsValid;
            }
        }

        /// <summary>
        /// Gets the element containing the VersionControl configuration data, if it exists.
        /// </summary>
        internal static DbElement ContainerElement
        {
            get
            {
                // This value is kept unless one of the two lookups below succeeds, so callers must
                // check IsValid on the result.
                DbElement element = DbElement.GetElement();
                var cwl = FindConfigurationWorld();

                if(cwl.IsValid)
                {
                    DbElement[] elements = new DbElement[0];
                    // Only the first valid reference is used; any further references are ignored.
                    cwl.GetValidRefArray(DbAttributeInstance.CORCON, ref elements);
                    if(elements.Length > 0)
                    {
                        element = elements[0];
                    }
                }

                if(!element.IsValid)
                {
                    var tagsElement = MDB.CurrentMDB.FindElement("/Tags");
                    if(tagsElement.GetElementType() == DbElementTypeInstance.VERCON)
                    {
                        element = tagsElement;
                    }
                }

                return element;
            }
        }

        internal static DbElement FindConfigurationWorld()
        {
            DbElement element = DbElement.GetElement();
            TypeFilter filter = new TypeFilter(DbElementTypeInstance.ENGCWL);
            // The loop ends as soon as a world yields a match, because element then becomes valid,
            // so the first ENGCWL found in world order wins.
            for(var world = MDB.CurrentMDB.GetFirstWorld(DbType.DESIGN); world.IsValid && !element.IsValid; world = world.Next())
            {
                DBElementCollection foundElements = new DBElementCollection(world, filter);

                foreach(DbElement configWorld in foundElements)
                {
                    element = configWorld;
                    break;
                }
            }

            return element;
        }

        #endregion
    }
}
