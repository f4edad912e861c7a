/*
 * Builds an authorization types manager in code and prints what it reports. It then round-trips a
 * Grant through the shared JSON formatter as HTTP content, and finally raises and catches a
 * not-found error. The manager is filled only through property setters and then read back through
 * its interface getters. The formatter is a shared singleton, and Grant is added to its known-type
 * list before the read-back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using Autodesk.RevitServer.Enterprise.Authorization.ClientServer;
using Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Configuration;
using Autodesk.RevitServer.Enterprise.Authorization.ClientServer.Managers;

namespace Example
{
    public class Grant
    {
        public string Resource { get; set; }
        public string Action { get; set; }
        public string Note { get; set; }
        public DateTime Until { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            // Each filter is named in two forms below: FilterTypes gets "full name, assembly name"
            // strings, while GetFilterTypeDef in the loop is asked by full name alone.
            Type[] filters = { typeof(AccountGuidFilter), typeof(CreatedByFilter), typeof(ResourceGuidFilter), typeof(TagFilter), typeof(ResourcePathFilter) };
            IAuthorizationTypesManager types = new AuthorizationTypesManager
            {
                TempAccountGuid = Guid.NewGuid().ToString(),
                ResourceTypes = new List<string> { ResourceType.Account.ToString(), ResourceType.Project.ToString(), ResourceType.Model.ToString() },
                ActionTypes = new List<string> { ActionType.Read.ToString(), ActionType.Update.ToString() },
                FilterTypes = filters.Select(t => t.FullName + ", " + t.Assembly.GetName().Name).ToList()
            };

            // The temp account string is a fresh Guid, so GetTempAccountGuid can parse it; the
            // tests expect a string that is not a GUID to make this call throw FormatException.
            Console.WriteLine("Temporary account: " + types.GetTempAccountGuid());
            Console.WriteLine("Resource types: " + string.Join(", ", types.GetConfiguredResourceTypes()));
            Console.WriteLine("Action types: " + string.Join(", ", types.GetConfiguredActionTypes()));
            foreach (Type filter in filters)
            {
                // Each definition is a format string with one {0} slot, and the quoted value fills
                // it; for ResourceGuidFilter this prints Resource.Guid = 'value'.
                Console.WriteLine(filter.Name + ": " + string.Format(types.GetFilterTypeDef(filter.FullName), "'value'"));
            }

            // Adds Grant to the formatter's known types so a payload naming Grant in $type can be
            // read back; the list belongs to the shared Instance, so the addition affects every
            // later use of it.
            JsonNetFormatter.Instance.KnownTypes.Add(typeof(Grant));
            var grant = new Grant { Resource = "Model", Action = "Read", Until = new DateTime(2027, 1, 1) };
            var content = new ObjectContent<Grant>(grant, JsonNetFormatter.Instance);
            // Note is null, so the tests' rule that nulls are left out means the printed JSON has
            // no Note, and the header reads application/json.
            Console.WriteLine(content.Headers.ContentType + ": " + content.ReadAsStringAsync().Result);
            Grant read = content.ReadAsAsync<Grant>(new MediaTypeFormatter[] { JsonNetFormatter.Instance }).Result;
            Console.WriteLine("Read back: " + read.Action + " " + read.Resource + " until " + read.Until.ToString("yyyy-MM-dd"));

            // Only id 1 is present, so the lookup of 404 below always misses.
            var grants = new Dictionary<long, Grant> { [1] = grant };
            try
            {
                long id = 404;
                if (!grants.ContainsKey(id))
                {
                    // ResourceNotFoundException is caught through its AuthorizationException base,
                    // and per the tests its message contains the id, so 404 appears in the output.
                    throw new ResourceNotFoundException(id);
                }
            }
            catch (AuthorizationException e)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
