/*
 * Holds configured lists set through virtual properties and returns them unchanged. For filters,
 * the first lookup builds a cache that maps each configured class's full name to its
 * GetFilterDefinition text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Managers
{
    public class AuthorizationTypesManager : IAuthorizationTypesManager
    {
        /// <summary>
        /// Starts empty, so the first GetFilterTypeDef call fills it.
        /// </summary>
        private Dictionary<string, string> filterTypeDefs = new Dictionary<string, string>();
        public virtual string TempAccountGuid { get; set; }
        public virtual List<string> ResourceTypes { get; set; }
        public virtual List<string> ActionTypes { get; set; }
        public virtual List<string> FilterTypes { get; set; }

        public Guid GetTempAccountGuid()
        {
            // Guid.Parse throws if TempAccountGuid is null or badly formed.
            return Guid.Parse(TempAccountGuid);
        }

        public List<string> GetConfiguredResourceTypes()
        {
            return ResourceTypes;
        }

        public List<string> GetConfiguredActionTypes()
        {
            return ActionTypes;
        }

        public List<string> GetConfiguredFilterTypes()
        {
            return FilterTypes;
        }

        public string GetFilterTypeDef(string className)
        {
            // Fills only while the cache is empty; if FilterTypes has no entries, this check runs
            // again on every call.
            if((filterTypeDefs == null) ||  (filterTypeDefs.Count < 1))
            {
                foreach (string filterType in FilterTypes)
                {
                    // Each entry reads "TypeName, AssemblyName"; an entry with no comma makes
                    // types[1] throw IndexOutOfRangeException.
                    string[] types = filterType.Split(',');
                    string type = types[0];
                    string assemblyName = types[1];
                    Assembly assembly = Assembly.Load(assemblyName.Trim());
                    // If the type is not found, this returns null and CreateInstance then throws.
                    Type filterClass = assembly.GetType(type.Trim());

                    Object o = Activator.CreateInstance(filterClass);
                    string val = (string)filterClass.InvokeMember("GetFilterDefinition",
                            BindingFlags.InvokeMethod, null, o, null);
                    // A duplicate class throws ArgumentException mid-loop and leaves the cache
                    // partly filled.
                    filterTypeDefs.Add(filterClass.FullName, val);
                }
            }

            // A name not in the cache throws KeyNotFoundException.
            return filterTypeDefs[className];
        }
    }
}
