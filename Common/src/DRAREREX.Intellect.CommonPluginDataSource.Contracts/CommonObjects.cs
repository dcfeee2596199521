/*
 * Gives process-wide access to the platform's object types, objects and events. Each list is
 * loaded by its own Lazy the first time its property is read, through a short-lived database
 * context. A list is never reloaded, so later changes in the database are not seen until the
 * process restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Intellect.DataTypes;

namespace DRAREREX.Intellect.CommonPluginDataSource.Contracts
{
    /// <summary>
    /// The platform's object types, objects and events with their display names, read from the
    /// platform's database once, at their first use.
    /// </summary>
    public class CommonObjects
    {
        /// <summary>
        /// A single shared instance, created on the first GetInstance call.
        /// </summary>
        private static readonly Lazy<CommonObjects> _instance = new Lazy<CommonObjects>(() => new CommonObjects());

        /// <summary>
        /// The column aliases match the property names that SqlQuery maps the rows onto.
        /// </summary>
        private readonly Lazy<List<ObjectName>> _objectNames = new Lazy<List<ObjectName>>(() =>
            query<ObjectName>("SELECT objtype AS Objtype, objid AS Objid, name AS Name FROM OBJECT_NAMES"));

        private readonly Lazy<List<Event>> _events = new Lazy<List<Event>>(() =>
            query<Event>("SELECT objtype AS ObjectType, action AS Action, name AS Name FROM OBJECT_EVENTS"));

        private readonly Lazy<List<ObjectType>> _objectTypes = new Lazy<List<ObjectType>>(() =>
            query<ObjectType>("SELECT objtype AS Objtype, name AS Name FROM OBJECT_TYPES"));

        private CommonObjects()
        {
        }

        public static CommonObjects GetInstance()
        {
            return _instance.Value;
        }

        public IEnumerable<ObjectName> ObjectNames
        {
            get { return _objectNames.Value; }
        }

        public IEnumerable<Event> Events
        {
            get { return _events.Value; }
        }

        public IEnumerable<ObjectType> ObjectTypes
        {
            get { return _objectTypes.Value; }
        }

        private static List<T> query<T>(string script)
        {
            // The context is disposed only after ToList has read all the rows.
            using (var db = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                return db.Database.SqlQuery<T>(script).ToList();
            }
        }
    }
}
